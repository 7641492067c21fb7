namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// Something that records measurements for a calibration.
    /// </summary>
    public interface IMeasurementRecorder
    {
    }
}
