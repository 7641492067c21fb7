namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// An entry of the flow calibration master log.
    /// </summary>
    public class CalibrationMasterLogEntry
    {
    }
}
