/*
 * Accumulates transmission times and error counts for a link and reports an average time and an
 * error rate; Reset clears every counter and LastError.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class TransmissionQuality
    {
        private int _errCnt;
        private int _lastError;
        private int _sumCnt;
        private int _trBuf;
        private int _trCount;
        public int LastError
        {
            get { return _lastError; }
            set { _lastError = value; }
        }

        public void AddTransmissionTimeInMS(long transmissionTimeInMs)
        {
            // Each time is narrowed from long to int before it is summed.
            _trBuf += (int) transmissionTimeInMs;
            _trCount++;
        }

        public int GetAverageTransmissionTimeInMS()
        {
            // Uses an integer average and returns 0 when nothing was added: 250 ms over 3
            // transfers gives 83.
            return _trCount > 0 ? _trBuf/_trCount : 0;
        }

        public float GetErrorRate()
        {
            // Gives the percentage of errors among counted transfers, so 3 of 60 gives 5.0; it
            // returns 0 when none were counted.
            return _sumCnt > 0 ? ((float) _errCnt/_sumCnt)*100 : 0;
        }

        public void Reset()
        {
            _trBuf = 0;
            _trCount = 0;
            _lastError = 0;
            _errCnt = 0;
            _sumCnt = 0;
        }
    }
}
