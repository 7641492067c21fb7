using System;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// A recorded sensor reading: the mean of its records, the interval text the grid and the
    /// reports show, and how long it was recorded.
    /// </summary>
    public interface IMeasurement
    {
        float Result { get; }

        string Interval { get; set; }

        TimeSpan? Duration { get; }
    }
}
