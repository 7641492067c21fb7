/*
 * Turns the signal registers held by a device driver into a table of samples with matching axis
 * limits. The constructor fetches a fixed, ordered list of registers. The header registers come
 * first and set the channel, ready flag, window size, demodulation and phase values, and pre-time.
 * Ten data registers follow, and their raw bytes are cut into 16-bit amplitudes. Each sample gets
 * a running index and a time that starts at the pre-time and grows by a fixed step, and the scale
 * properties are derived from the same values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class PathSignal
    {
        /// <summary>
        /// The sample step divides this rate by 1000000 using integer division, which gives 3, so
        /// each sample advances time by 1/3; a rate that is not a whole multiple of 1000000 would
        /// be truncated first.
        /// </summary>
        public const int _sampelRateHz = 3000000;
        private readonly int _channel;
        private readonly int _dataReady;
        private readonly float _demodSample;
        /// <summary>
        /// Keeps the TransitionError of the most recent register that failed; 0 means none failed.
        /// </summary>
        private readonly int _lastError = 0;
        private readonly float _phaseSample;
        private readonly float _preTime;
        private readonly int _winSize;
        private readonly float _zeroPhase;
        private DataTable _signalData;

        /// <summary>
        /// Leaves every value at its default and SignalData null.
        /// </summary>
        public PathSignal()
        {
            IsInitialized = false;
        }

        public PathSignal(IDeviceDriver g4Driver)
        {
            IsInitialized = false;

            // t is the running sample time and q the running sample index; both carry across all
            // ten data registers, so the samples form one sequence.
            var t = 0f;
            var q = 0;

            // The order matters: WINSIZE and PRETIME come before the data registers, so _winSize
            // and t are set before any sample is made. If WINSIZE is absent or failed, _winSize
            // stays 0 and no rows are added.
            IList<string> signalRegCol
                = new List<string>
                      {
                          RegKey.REG_SIGNAL_GETCHANNEL,
                          RegKey.REG_SIGNAL_DATAREADY,
                          RegKey.REG_SIGNAL_WINSIZE,
                          RegKey.REG_SIGNAL_DEMODSAMPLE,
                          RegKey.REG_SIGNAL_PHASESAMPLE,
                          RegKey.REG_SIGNAL_PHASEZERO,
                          RegKey.REG_SIGNAL_PRETIME,
                          RegKey.REG_SIGNAL_DATA1,
                          RegKey.REG_SIGNAL_DATA2,
                          RegKey.REG_SIGNAL_DATA3,
                          RegKey.REG_SIGNAL_DATA4,
                          RegKey.REG_SIGNAL_DATA5,
                          RegKey.REG_SIGNAL_DATA6,
                          RegKey.REG_SIGNAL_DATA7,
                          RegKey.REG_SIGNAL_DATA8,
                          RegKey.REG_SIGNAL_DATA9,
                          RegKey.REG_SIGNAL_DATA10
                      };

            _signalData = new DataTable();
            _signalData.Columns.Add("SAMPLE", typeof (int));
            _signalData.Columns.Add("TIME", typeof (float));
            _signalData.Columns.Add("AMPLITUDE", typeof (int));

            foreach (string regSignalItem in signalRegCol)
            {
                RegisterInfoSet regItem = g4Driver.GetCacheValue(regSignalItem);

                // A null result is skipped without recording an error.
                if (regItem != null)
                {
                    if (regItem.TransitionError == 0) // 0 = kein Fehler
                    {
                        switch (regSignalItem)
                        {
                            case RegKey.REG_SIGNAL_GETCHANNEL:
                                _channel = (ushort) regItem.ActualValue;
                                break;
                            case RegKey.REG_SIGNAL_DATAREADY:
                                _dataReady = (ushort) regItem.ActualValue;
                                break;
                            case RegKey.REG_SIGNAL_WINSIZE:
                                _winSize = (ushort) regItem.ActualValue;
                                break;
                            case RegKey.REG_SIGNAL_DEMODSAMPLE:
                                _demodSample = (float) regItem.ActualValue;
                                break;
                            case RegKey.REG_SIGNAL_PHASESAMPLE:
                                _phaseSample = (float) regItem.ActualValue;
                                break;
                            case RegKey.REG_SIGNAL_PHASEZERO:
                                _zeroPhase = (float) regItem.ActualValue;
                                break;
                            case RegKey.REG_SIGNAL_PRETIME:
                                _preTime = (float) regItem.ActualValue;
                                // Seeds the sample clock, so the first sample's TIME equals the
                                // pre-time.
                                t = _preTime;
                                break;
                            case RegKey.REG_SIGNAL_DATA1:
                            case RegKey.REG_SIGNAL_DATA2:
                            case RegKey.REG_SIGNAL_DATA3:
                            case RegKey.REG_SIGNAL_DATA4:
                            case RegKey.REG_SIGNAL_DATA5:
                            case RegKey.REG_SIGNAL_DATA6:
                            case RegKey.REG_SIGNAL_DATA7:
                            case RegKey.REG_SIGNAL_DATA8:
                            case RegKey.REG_SIGNAL_DATA9:
                            case RegKey.REG_SIGNAL_DATA10:
                                // Doubling RegisterSize gives a byte count, and the loop reads one
                                // Int16 per two bytes, so each register yields one sample: 8
                                // registers give 16 bytes and 8 samples.
                                var rs4 = regItem.RegisterSize << 1;
                                var rsBuffer = new byte[rs4];

                                regItem.ValRegisterByteRawBuffer.CopyTo(rsBuffer, 0);
                                // Reversing the whole buffer swaps both the bytes within each
                                // value and the order of the values. Bytes b0 b1 b2 b3 become b3
                                // b2 b1 b0, so on a little-endian host the first Int16 has b2 as
                                // its high byte, and the block's last value is read first.
                                Array.Reverse(rsBuffer);

                                for (var j = 0; j < rs4; j += 2)
                                {
                                    // The cap is shared by all the data registers. With winSize 25
                                    // and 10 registers of 4 values each, the first 25 values in
                                    // read order are kept and the other 15 are dropped.
                                    if (q < _winSize)
                                    {
                                        var row = _signalData.NewRow();

                                        row["SAMPLE"] = q++;
                                        row["TIME"] = t;
                                        row["AMPLITUDE"] = BitConverter.ToInt16(rsBuffer, j);

                                        _signalData.Rows.Add(row);

                                        // With pre-time 10, the samples sit at 10, 10.333, 10.667
                                        // and so on.
                                        t += 1.0f/(_sampelRateHz/1000000);
                                    }
                                }

                                break;
                        }
                    }
                    else
                    {
                        // A failed register only records its code; reading goes on, and a later
                        // failure overwrites an earlier one.
                        _lastError = regItem.TransitionError;
                    }
                }
            }

            IsInitialized = true;
        }

        public int Channel
        {
            get { return _channel; }
        }

        public float DemodSample
        {
            get { return _demodSample; }
        }

        public int ErrorCode
        {
            get { return _lastError; }
        }

        public bool IsInitialized { get; set; }

        public float PhaseSample
        {
            get { return _phaseSample; }
        }

        public int SampleRateHz
        {
            get { return _sampelRateHz; }
        }

        public DataTable SignalData
        {
            get { return _signalData; }
            // Replacing the table does not change WinSize or the scale properties, which come from
            // the constructor's fields.
            set { _signalData = value; }
        }

        public int SignalReady
        {
            get { return _dataReady; }
        }

        public int WinSize
        {
            get { return _winSize; }
        }

        /// <summary>
        /// This is the time just after a full window: with pre-time 10 and winSize 300 it gives 10
        /// + 300/3 = 110, while the last sample sits at about 109.667.
        /// </summary>
        public float XScaleAmplitudeMax
        {
            get { return _preTime + 1.0f/(_sampelRateHz/1000000)*_winSize; }
        }

        public float XScaleAmplitudeMin
        {
            get { return _preTime; }
        }

        /// <summary>
        /// Together with the minimum, this spans the full range BitConverter.ToInt16 can produce.
        /// </summary>
        public float YScaleAmplitudeMax
        {
            get { return 32767; }
        }

        public float YScaleAmplitudeMin
        {
            get { return -32768; }
        }

        public float ZeroPhase
        {
            get { return _zeroPhase; }
        }
    }
}
