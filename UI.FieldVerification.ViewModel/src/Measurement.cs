namespace Norvatec.FlowGate500.UI.FieldVerification.ViewModel
{
    /// <summary>
    /// The records of one quantity in one measurement. Records are attached from a timer thread
    /// while the view reads the result, so access is locked.
    /// </summary>
    public class Measurement
    {
        private readonly object sync = new object();
        private int count;
        private double sum;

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

        public void AttachRecord(float value)
        {
            lock (sync)
            {
                sum += value;
                count++;
            }
        }
    }
}
