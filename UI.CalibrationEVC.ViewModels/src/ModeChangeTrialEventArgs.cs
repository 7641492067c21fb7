using System;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// The outcome of a request to enter (ToModeOn) or leave a meter mode.
    /// </summary>
    public class ModeChangeTrialEventArgs : EventArgs
    {
        public bool IsChangeSucceeded { get; set; }

        public bool ToModeOn { get; set; }
    }
}
