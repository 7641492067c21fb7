namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

    /// <summary>
    /// Interaction logic for CommunicationDOLF.xaml
    /// </summary>
    public partial class CommunicationDOLF : ChildViewBase, IViewPreviewInfo, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationDOLF"/> class.
        /// </summary>
        public CommunicationDOLF()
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
            // Joins both status values, for example "A" and "B" give "A / B".
            get { return this.DigitalIO2Status.Value + " / " + this.DigitalIO3Status.Value; }
        }
    }
}
