namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

    /// <summary>
    /// Interaction logic for CommunicationDOHF.xaml
    /// </summary>
    public partial class CommunicationDOHF : ChildViewBase, IViewPreviewInfo, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationDOHF"/> class.
        /// </summary>
        public CommunicationDOHF()
        {
            this.InitializeComponent();
            // The view model is set by InitializeComponent, so this assignment must follow it.
            base.ViewModel = this.ViewModel;
        }

        /// <summary>
        /// Gets view preview info.
        /// </summary>
        public string PreviewInformation
        {
            // Preview is a fixed resource text, not the meter factor that this view edits.
            get { return ParameterChangeText.TableCommunicationHFPulses; }
        }
    }
}
