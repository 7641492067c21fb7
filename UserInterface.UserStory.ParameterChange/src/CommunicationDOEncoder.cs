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
    /// Interaction logic for CommunicationDOEncoder.xaml
    /// </summary>
    public partial class CommunicationDOEncoder : ChildViewBase, IViewPreviewInfo, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationDOEncoder"/> class.
        /// </summary>
        public CommunicationDOEncoder()
        {
            this.InitializeComponent();
            // The view model comes from the XAML resource and its field is set only by
            // InitializeComponent, so this assignment must follow it.
            base.ViewModel = this.ViewModel;
        }

        /// <summary>
        /// Gets view preview info.
        /// </summary>
        public string PreviewInformation
        {
            // Preview text is the current compatibility value as a string.
            get { return this.ElsterCompatibility.Value.ToString(); }
        }
    }
}
