/*
 * Holds one calibration row in four settable properties. Each setter stores its value and raises
 * PropertyChanged with that property's name, so bound views refresh. Nothing is computed here:
 * Deviation changes only when a caller sets it, and setting ReferenceValue or Measurement leaves
 * it as it was. Handlers run synchronously on the thread that calls the setter.
 */
using System.ComponentModel;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// One row of a pressure or temperature calibration: the measurement, the reference value the
    /// user enters and the deviation of the measurement from it in percent.
    /// </summary>
    public class CalibrationPoint : INotifyPropertyChanged
    {
        private int pointNumber;
        private IMeasurement measurement;
        /// <summary>
        /// This is null until a reference is entered. GetLinearPolynomial reads it with
        /// GetValueOrDefault, so an unset value counts as 0 there.
        /// </summary>
        private float? referenceValue;
        private float deviation;

        public event PropertyChangedEventHandler PropertyChanged;

        public int PointNumber
        {
            get { return pointNumber; }
            set
            {
                // The event is raised even when the value is unchanged.
                pointNumber = value;
                OnPropertyChanged("PointNumber");
            }
        }

        public IMeasurement Measurement
        {
            get { return measurement; }
            set
            {
                measurement = value;
                OnPropertyChanged("Measurement");
            }
        }

        public float? ReferenceValue
        {
            get { return referenceValue; }
            set
            {
                referenceValue = value;
                OnPropertyChanged("ReferenceValue");
            }
        }

        public float Deviation
        {
            get { return deviation; }
            set
            {
                deviation = value;
                OnPropertyChanged("Deviation");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
