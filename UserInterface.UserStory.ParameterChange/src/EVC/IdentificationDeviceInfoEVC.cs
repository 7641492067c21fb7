namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    #region Using Directives

    using System.CodeDom.Compiler;

    using Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC;

    using Base;

    #endregion

    /// <summary>
    /// Interaction logic for IdentificationDeviceInfoEVC.xaml
    /// </summary>
    public partial class IdentificationDeviceInfoEVC : ChildViewBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentificationDeviceInfoEVC"/> class.
        /// </summary>
        public IdentificationDeviceInfoEVC()
        {
            this.InitializeComponent();

            // The XAML-declared DataContext instance exists only after InitializeComponent.
            // Assigning earlier would hand null to ChildViewBase.
            base.ViewModel = this.ViewModel;
        }

        #endregion Constructors
    }
}
