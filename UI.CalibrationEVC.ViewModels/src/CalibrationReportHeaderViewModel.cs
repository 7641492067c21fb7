using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.UI.ParameterModification.ViewModels;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// The meter values of the calibration report headers: those of the parameter change report,
    /// read once when the report is built, and the decoded type key.
    /// </summary>
    public class CalibrationReportHeaderViewModel : ParameterChangeReportViewModel
    {
        public DeviceTypeKey DeviceTypeDecoded { get; private set; }

        public ValueInfo MetrologyCRC
        {
            get { return MerologyCRC; }
        }

        /// <summary>
        /// Reads the values; they stay null until this has run.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            FinalizeDataBinding();
            DeviceTypeDecoded = UserSession.ConnectedMeter.GetCacheDeviceTypeKey();
        }
    }
}
