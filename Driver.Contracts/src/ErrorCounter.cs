/*
 * Counts errors up to a threshold, 10 by default, and then stops. Once Counts reaches Threshold,
 * Increment does nothing until Reset sets the count back to zero; after 12 increments with
 * threshold 10, Counts is 10.
 */
#region Imports

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class ErrorCounter
    {
        #region Constructors

        #endregion

        #region Properties

        public int Counts
        {
            get
            {
                return _counter;
            }
        }

        public int Threshold
        {
            get
            {
                return _threshold;
            }
            // Lowering the threshold below the current count leaves Counts above it, and
            // CanIncrement is then false until Reset.
            set
            {
                _threshold = value;
            }
        }

        #endregion

        #region Members

        private int _counter;
        private int _threshold = 10;

        #endregion

        #region Methods

        public bool CanIncrement()
        {
            return _counter < _threshold;
        }

        public void Increment()
        {
            if (CanIncrement())
                _counter += 1;
        }

        public void Reset()
        {
            _counter = 0;
        }

        #endregion
    }
}
