using System;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// The outcome of writing the correction coefficients to the meter.
    /// </summary>
    public class CoefficientsTransmissionEventArgs : EventArgs
    {
        public TransmissionResult Result { get; set; }
    }
}
