using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norvatec.FlowGate500.UI.FieldVerification.ViewModel
{
    /// <summary>
    /// One row of the field verification: the measurement of each recorded quantity, keyed by its
    /// register key, taken at Date and, when recorded continuously, over Duration.
    /// </summary>
    public class MeasurementCollection : INotifyPropertyChanged
    {
        public MeasurementCollection()
        {
            Date = DateTime.Now;
            Measurements = new Dictionary<string, Measurement>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int ID { get; set; }

        public DateTime Date { get; private set; }

        /// <summary>
        /// The time from Date to the last continuous record; null for a single reading.
        /// </summary>
        public TimeSpan? Duration { get; private set; }

        public IDictionary<string, Measurement> Measurements { get; private set; }

        /// <summary>
        /// Adds the current meter value of each quantity to its measurement. The quantities must
        /// be the same on every call of a continuous recording.
        /// </summary>
        public void AttachRecords(IEnumerable<RecordValue> recordValues, bool continuous)
        {
            foreach (RecordValue recordValue in recordValues)
            {
                if (!Measurements.ContainsKey(recordValue.RegKey))
                {
                    Measurements.Add(recordValue.RegKey, new Measurement());
                }

                Measurements[recordValue.RegKey].AttachRecord(Convert.ToSingle(recordValue.ValueInfoData.Value));
            }

            if (continuous)
            {
                Duration = DateTime.Now - Date;
            }

            OnPropertyChanged("Measurements");
            OnPropertyChanged("Duration");
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
