namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Reports
{
    using System.Windows.Controls;
    using MigraDocCore.DocumentObjectModel;

    /// <summary>
    /// CalibrationReportBasedOnUserCtrl
    /// </summary>
    public partial class CalibrationReportBasedOnUserCtrl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationReportBasedOnUserCtrl"/> class.
        /// </summary>
        public CalibrationReportBasedOnUserCtrl()
        {
            // Loads the XAML and connects label1 and label2. Nothing else is set up here.
            InitializeComponent();
        }
    }
}
