using System;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// Collects the records of one reading. Records are attached from a timer thread while the
    /// view reads the result, so access is locked.
    /// </summary>
    public class Measurement : IMeasurement, ICloneable
    {
        private readonly object sync = new object();
        private int count;
        private double sum;
        private DateTime end;
        private string interval;

        /// <summary>
        /// Start of a continuous recording; left unset for a single reading.
        /// </summary>
        public DateTime Begin { get; set; }

        /// <summary>
        /// The mean of all records, 0 without records.
        /// </summary>
        public float Result
        {
            get
            {
                lock (sync)
                {
                    return count == 0 ? 0F : (float)(sum / count);
                }
            }
        }

        /// <summary>
        /// The time from Begin to the last record, or null when Begin is unset or nothing is
        /// recorded.
        /// </summary>
        public TimeSpan? Duration
        {
            get
            {
                lock (sync)
                {
                    if (count == 0 || Begin == default(DateTime))
                    {
                        return null;
                    }

                    return end - Begin;
                }
            }
        }

        /// <summary>
        /// The text set by the caller, otherwise the recorded duration.
        /// </summary>
        public string Interval
        {
            get
            {
                if (interval != null)
                {
                    return interval;
                }

                TimeSpan? duration = Duration;
                return duration.HasValue ? string.Format("{0:hh\\:mm\\:ss}", duration.Value) : string.Empty;
            }
            set { interval = value; }
        }

        public void AttachRecord(float value)
        {
            lock (sync)
            {
                sum += value;
                count++;
                end = DateTime.Now;
            }
        }

        public object Clone()
        {
            lock (sync)
            {
                // A new instance rather than MemberwiseClone, so the copy gets its own lock.
                return new Measurement { Begin = Begin, count = count, sum = sum, end = end, interval = interval };
            }
        }
    }
}
