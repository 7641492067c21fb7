/*
 * Modbus RTU master on a serial port. Settings fills the link properties and OpenConnection opens
 * the port. GetValue and SetValue split register requests into chunks and send each chunk through
 * Transfer, which serialises access under _sync, times the exchange and records failures through
 * Fail. Exchange adds the slave address and CRC, waits out the inter-frame silence, learns the
 * answer's length from its function code and checks the answer. Driver errors are codes from 100
 * up, and device exception codes are returned as the device sent them. Start and
 * SetDeviceInformation only report success, and ShutDown closes the port.
 */
#region Imports

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using Norvatec.FlowGate500.Driver.Contracts;

#endregion

namespace Norvatec.Floswic500.Driver.Comm.Modbus
{
    /// <summary>
    /// Modbus RTU master on a serial port: FC 03 reads and FC 16 writes holding registers of the
    /// slave named in Settings. Register data travels in wire order (big-endian words). The modem
    /// and Ethernet properties are kept from Settings, but only the plain serial link is driven: a
    /// modem is not dialled and an Ethernet link does not open.
    /// </summary>
    public class ModbusDriver
        : IModbusDriver
    {
        #region Constants

        /// <summary>No answer within the timeout.</summary>
        public const int ErrorTimeout = 100;

        /// <summary>Bad CRC, wrong slave, function or length in the answer.</summary>
        public const int ErrorBadReply = 101;

        /// <summary>The port is not open.</summary>
        public const int ErrorPortNotOpen = 102;

        /// <summary>
        /// FC 03 allows at most 125 registers per request, which keeps an answer at 5 + 250 bytes.
        /// </summary>
        private const int MaxReadCount = 125;
        /// <summary>
        /// FC 16 allows at most 123 registers per request, so longer writes are sent as several
        /// requests.
        /// </summary>
        private const int MaxWriteCount = 123;

        #endregion

        #region Members

        /// <summary>
        /// Taken by OpenConnection, CloseConnection and Transfer, so frames from two callers are
        /// not interleaved on the line.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Restarted after each exchange; it measures the silent gap before the next frame.
        /// </summary>
        private readonly Stopwatch _sinceLastFrame = Stopwatch.StartNew();
        private SerialPort _port;
        private object[] _settings;
        /// <summary>
        /// Set by Settings when exactly seven items are given; OpenConnection then refuses to open.
        /// </summary>
        private bool _isEthernet;

        #endregion

        #region Events

        public event EventHandler<OnDriverEventArgs> OnError;

        public event EventHandler<OnDriverEventArgs> OnShutDownDriver;

        public event EventHandler<OnDriverEventArgs> OnStartDriver;

#pragma warning disable 0067 // declared by IDriver; this link reports no work steps
        public event EventHandler<OnDriverEventArgs> OnWork;
#pragma warning restore 0067

        #endregion

        #region Properties

        public string Name
        {
            get { return "ModbusDriver"; }
        }

        public DriverType Type
        {
            get { return DriverType.Communication; }
        }

        public Version Version
        {
            get { return typeof(ModbusDriver).Assembly.GetName().Version; }
        }

        public ErrorCounter ErrorCounter { get; set; } = new ErrorCounter();

        /// <summary>
        /// Get-only; Transfer adds each attempt's time to it and keeps the last error code there.
        /// </summary>
        public TransmissionQuality TransmissionQuality { get; } = new TransmissionQuality();

        public bool IsOpen
        {
            get { return _port != null && _port.IsOpen; }
        }

        /// <summary>
        /// Positional: 10 items serial, 16 modem (serial + modem), 7 Ethernet. Items may be strings;
        /// the tenth serial item (SerialOverModem) is not used.
        /// </summary>
        public object[] Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                // A null array is stored, but every property keeps its value.
                if (value == null)
                    return;

                // The length alone selects the layout: 7 means Ethernet, and any other length is
                // read as serial, with modem items read only from 16 items on.
                _isEthernet = value.Length == 7;
                ModbusType = ToInt(value[0]);
                SlaveAdress = ToInt(value[1]);
                if (_isEthernet)
                {
                    EthernetIpAddress = Convert.ToString(value[2], CultureInfo.InvariantCulture);
                    EthernetPortNumber = ToInt(value[3]);
                    EthernetSockedTimeoutInMS = ToInt(value[4]);
                    NormalTimeoutInMS = ToInt(value[5]);
                    ExtratimeoutInMS = ToInt(value[6]);
                    return;
                }

                PortName = Convert.ToString(value[2], CultureInfo.InvariantCulture);
                Baudrate = ToInt(value[3]);
                DataBits = ToInt(value[4]);
                string parity = Convert.ToString(value[5], CultureInfo.InvariantCulture);
                // Only the first letter counts, lower-cased, so "Even" becomes 'e'; an empty or
                // null item means no parity.
                Parity = string.IsNullOrEmpty(parity) ? 'n' : char.ToLowerInvariant(parity[0]);
                StopBits = ToInt(value[6]);
                NormalTimeoutInMS = ToInt(value[7]);
                ExtratimeoutInMS = ToInt(value[8]);
                // The serial layout needs items 0 to 8. With fewer than 16 items the modem
                // properties keep their previous values.
                if (value.Length < 16)
                    return;

                // Index 9 is skipped, so the modem items start at index 10.
                ModemDialNumber = Convert.ToString(value[10], CultureInfo.InvariantCulture);
                ModemDialPräfix = Convert.ToString(value[11], CultureInfo.InvariantCulture);
                ModemInitialization = Convert.ToString(value[12], CultureInfo.InvariantCulture);
                ModemInitTimeoutInMS = ToInt(value[13]);
                ModemDialTimeoutInMS = ToInt(value[14]);
                ModemHangUp = Convert.ToString(value[15], CultureInfo.InvariantCulture);
            }
        }

        public int ModbusType { get; set; }

        public int SlaveAdress { get; set; } = 1;

        public string PortName { get; set; }

        public int Baudrate { get; set; } = 38400;

        public int DataBits { get; set; } = 8;

        public char Parity { get; set; } = 'n';

        public int StopBits { get; set; } = 1;

        public int NormalTimeoutInMS { get; set; } = 2000;

        /// <summary>
        /// Added to NormalTimeoutInMS for writes only; reads wait only the normal timeout.
        /// </summary>
        public int ExtratimeoutInMS { get; set; }

        public string ModemDialNumber { get; set; }

        public string ModemDialPräfix { get; set; }

        public int ModemDialTimeoutInMS { get; set; }

        public string ModemHangUp { get; set; }

        public int ModemInitTimeoutInMS { get; set; }

        public string ModemInitialization { get; set; }

        public string EthernetIpAddress { get; set; }

        public int EthernetPortNumber { get; set; } = 502;

        public int EthernetSockedTimeoutInMS { get; set; }

        #endregion

        #region Methods

        public bool SetDeviceInformation(params object[] param)
        {
            // The device name and number are not needed for RTU framing.
            return true;
        }

        public bool Start(params object[] param)
        {
            Raise(OnStartDriver, EventActions.StartDriver, EventActionResults.Done);
            return true;
        }

        public bool ShutDown(params object[] param)
        {
            CloseConnection();
            Raise(OnShutDownDriver, EventActions.ShutDownDriver, EventActionResults.Done);
            return true;
        }

        public bool OpenConnection()
        {
            lock (_sync)
            {
                // An already open port is kept, so calling this twice does no harm.
                if (IsOpen)
                    return true;
                // Ethernet settings or a missing port name fail here, because only a serial port
                // can be opened.
                if (_isEthernet || string.IsNullOrEmpty(PortName))
                    return false;

                SerialPort port = null;
                try
                {
                    // Any StopBits value other than 2 means one stop bit.
                    port = new SerialPort(PortName, Baudrate, ToParity(Parity), DataBits,
                                          StopBits == 2 ? System.IO.Ports.StopBits.Two : System.IO.Ports.StopBits.One);
                    port.Open();
                    // Drops any bytes already waiting in the input buffer, so the first answer
                    // starts clean.
                    port.DiscardInBuffer();
                }
                catch (Exception)
                {
                    // A port that failed to open is disposed, and _port is left as it was.
                    port?.Dispose();
                    return false;
                }

                _port = port;
                return true;
            }
        }

        public bool CloseConnection()
        {
            lock (_sync)
            {
                if (_port != null)
                {
                    // Dispose closes the port; IsOpen is false afterwards because _port is null.
                    _port.Dispose();
                    _port = null;
                }

                return true;
            }
        }

        public object[] GetStatus()
        {
            // The status array is positional: open flag, error counts, then last error code.
            return new object[] { IsOpen, ErrorCounter.Counts, TransmissionQuality.LastError };
        }

        /// <summary>
        /// GetValue(int startAddress, int registerCount): the registers' bytes in wire order, or
        /// null; then TransmissionQuality.LastError holds the error code.
        /// </summary>
        public object GetValue(params object[] par)
        {
            int start = ToInt(par[0]);
            int count = ToInt(par[1]);
            // Two bytes per register. A count of 0 returns an empty array without sending any
            // request.
            var result = new byte[2 * count];

            // Chunks of at most 125 registers: 300 registers take three requests of 125, 125 and
            // 50 at addresses start, start + 125 and start + 250.
            for (int done = 0; done < count; done += MaxReadCount)
            {
                int part = Math.Min(MaxReadCount, count - done);
                int address = start + done;
                // FC 03 request: start address and register count, each as a big-endian 16-bit
                // word.
                byte[] reply = Transfer(new byte[] { 0x03, (byte)(address >> 8), (byte)address, (byte)(part >> 8), (byte)part }, NormalTimeoutInMS);
                if (reply == null)
                    return null;
                // The reply must be the function code, a byte count and exactly 2 * part data
                // bytes. Anything else is a bad reply and abandons the whole read, including
                // chunks already received.
                if (reply.Length != 2 + 2 * part || reply[1] != 2 * part)
                {
                    Fail(ErrorBadReply);
                    return null;
                }

                // The data follows the function code and byte count, so it is copied from index 2
                // into this chunk's place in result.
                Array.Copy(reply, 2, result, 2 * done, 2 * part);
            }

            return result;
        }

        /// <summary>
        /// SetValue(int startAddress, byte[] data): writes data (wire order, even length) with FC 16
        /// and returns the boxed error code, 0 on success.
        /// </summary>
        public object SetValue(params object[] par)
        {
            int start = ToInt(par[0]);
            var data = (byte[])par[1];
            // Checked before anything is sent, because every register is two bytes.
            if (data.Length == 0 || data.Length % 2 != 0)
                throw new ArgumentException("register data must have an even, non-zero length");

            int count = data.Length / 2;
            // Chunks of at most 123 registers: 250 registers are written as 123, 123 and 4. Chunks
            // already written stay written if a later chunk fails.
            for (int done = 0; done < count; done += MaxWriteCount)
            {
                int part = Math.Min(MaxWriteCount, count - done);
                int address = start + done;
                // FC 16 request: function code, start address, register count, byte count, then
                // the data, which is 6 header bytes plus 2 per register.
                var pdu = new byte[6 + 2 * part];
                pdu[0] = 0x10;
                pdu[1] = (byte)(address >> 8);
                pdu[2] = (byte)address;
                pdu[3] = (byte)(part >> 8);
                pdu[4] = (byte)part;
                pdu[5] = (byte)(2 * part);
                Array.Copy(data, 2 * done, pdu, 6, 2 * part);

                // A write may start work in the device (a command), so it gets the extra time too.
                byte[] reply = Transfer(pdu, NormalTimeoutInMS + ExtratimeoutInMS);
                if (reply == null)
                    return TransmissionQuality.LastError;
                // A correct FC 16 answer is 5 bytes that echo the start address and register
                // count, compared here byte by byte with pdu[1] to pdu[4].
                if (reply.Length != 5 || reply[1] != pdu[1] || reply[2] != pdu[2] || reply[3] != pdu[3] || reply[4] != pdu[4])
                    return Fail(ErrorBadReply);
            }

            return 0;
        }

        /// <summary>
        /// CRC-16/Modbus over the given bytes; sent low byte first.
        /// </summary>
        private static ushort Crc(byte[] data, int length)
        {
            // Modbus CRC: start at 0xFFFF, XOR each byte in, then shift right eight times, XORing
            // 0xA001 whenever a 1 bit falls out.
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }

            return crc;
        }

        /// <summary>
        /// Sends one request PDU and returns the answer PDU (function code and data), or null after
        /// recording the error.
        /// </summary>
        private byte[] Transfer(byte[] pdu, int timeoutInMS)
        {
            lock (_sync)
            {
                // Timing starts inside the lock, so time spent waiting for another caller is not
                // counted.
                var watch = Stopwatch.StartNew();
                byte[] reply = null;
                // A closed port is reported as ErrorPortNotOpen without touching the line.
                int error = IsOpen ? Exchange(pdu, timeoutInMS, out reply) : ErrorPortNotOpen;
                // Every attempt adds its time, whether it failed or not.
                TransmissionQuality.AddTransmissionTimeInMS(watch.ElapsedMilliseconds);
                if (error != 0)
                {
                    Fail(error);
                    return null;
                }

                // A success clears the last error and resets the counter, so only failures since
                // the last success count toward the threshold.
                TransmissionQuality.LastError = 0;
                ErrorCounter.Reset();
                return reply;
            }
        }

        private int Exchange(byte[] pdu, int timeoutInMS, out byte[] reply)
        {
            reply = null;
            // RTU frame: slave address, PDU, then the CRC low byte and high byte, three bytes more
            // than the PDU.
            var frame = new byte[pdu.Length + 3];
            frame[0] = (byte)SlaveAdress;
            Array.Copy(pdu, 0, frame, 1, pdu.Length);
            // The CRC covers the address and the PDU.
            ushort crc = Crc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);

            // Silent interval of 3.5 characters (11 bits each) between frames, 1.75 ms above 19200 baud.
            double gapInMS = Baudrate > 19200 ? 1.75 : 38500.0 / Math.Max(Baudrate, 1);
            // Waits in 1 ms sleeps until the gap has passed since the previous frame; at 9600 baud
            // that is 38500 / 9600, about 4.0 ms.
            while (_sinceLastFrame.Elapsed.TotalMilliseconds < gapInMS)
                Thread.Sleep(1);

            // answer[2] is at most 255, so the expected length never goes above 5 + 255 = 260.
            var answer = new byte[260];
            int received = 0;
            // Five bytes is the length of an exception answer, the shortest one. The expected
            // length grows once the function code, and for FC 03 the byte count, have arrived.
            int expected = 5;
            try
            {
                // Drops stale bytes, such as a late answer to an earlier request, before sending.
                _port.DiscardInBuffer();
                _port.Write(frame, 0, frame.Length);
                // One deadline covers the whole answer rather than each read, and a timeout of 0
                // or less still waits 1 ms.
                long deadline = Environment.TickCount64 + Math.Max(timeoutInMS, 1);
                // Reads until the expected length, which is revised after each read. For example,
                // FC 03 with 10 registers has a byte count of 20, so 25 bytes are expected; FC 16
                // expects 8.
                while (received < expected)
                {
                    long remaining = deadline - Environment.TickCount64;
                    if (remaining <= 0)
                        return received == 0 ? ErrorTimeout : ErrorBadReply;

                    // Each read waits only for the time left before the deadline.
                    _port.ReadTimeout = (int)remaining;
                    try
                    {
                        received += _port.Read(answer, received, expected - received);
                    }
                    catch (TimeoutException)
                    {
                        // A read timeout loops back to the deadline check.
                        continue;
                    }

                    // Exception answer: address, fc | 0x80, code, CRC. FC 03: address, fc, byte count, data, CRC.
                    // FC 16: address, fc, start, count, CRC.
                    if (answer[1] == 0x10)
                        expected = 8;
                    else if (answer[1] == 0x03 && received >= 3)
                        expected = 5 + answer[2];
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is InvalidOperationException)
            {
                // IO and invalid-operation errors from the port are both reported as
                // ErrorPortNotOpen.
                return ErrorPortNotOpen;
            }
            finally
            {
                // Restarted even after an error, so the next frame also waits the silent interval.
                _sinceLastFrame.Restart();
            }

            // The last two bytes must hold the CRC of everything before them, low byte first, and
            // the answer must come from the addressed slave.
            crc = Crc(answer, expected - 2);
            if (answer[expected - 2] != (byte)crc || answer[expected - 1] != (byte)(crc >> 8) || answer[0] != frame[0])
                return ErrorBadReply;
            // An exception answer, the function code with bit 7 set such as 0x83, returns the
            // device's code. A code of 0 would look like success, so it becomes ErrorBadReply.
            if (answer[1] == (pdu[0] | 0x80))
                return answer[2] != 0 ? answer[2] : ErrorBadReply;
            if (answer[1] != pdu[0])
                return ErrorBadReply;

            // The returned PDU leaves out the address and the CRC: expected minus 3 bytes,
            // starting at the function code.
            reply = new byte[expected - 3];
            Array.Copy(answer, 1, reply, 0, reply.Length);
            return 0;
        }

        /// <summary>
        /// Records a failed transfer; the error event is raised once, when the counter reaches its
        /// threshold.
        /// </summary>
        private int Fail(int error)
        {
            TransmissionQuality.LastError = error;
            // The event is raised only on the failure that takes the counter from incrementable to
            // not. Further failures while it stays at its limit raise nothing.
            bool couldIncrement = ErrorCounter.CanIncrement();
            ErrorCounter.Increment();
            if (couldIncrement && !ErrorCounter.CanIncrement())
                Raise(OnError, EventActions.ErrorCounterThreshold, EventActionResults.Error, error);
            // Returning the code lets callers pass it straight on, as SetValue does.
            return error;
        }

        private void Raise(EventHandler<OnDriverEventArgs> handler, EventActions action, EventActionResults result, params object[] par)
        {
            if (handler != null)
                handler(this, new OnDriverEventArgs(Name, Version, Type, action, result, par));
        }

        private static System.IO.Ports.Parity ToParity(char parity)
        {
            // Matches the lower-case letters that Settings produces. An upper-case letter set
            // directly on Parity, like any other letter, falls through to no parity.
            switch (parity)
            {
                case 'e':
                    return System.IO.Ports.Parity.Even;
                case 'o':
                    return System.IO.Ports.Parity.Odd;
                case 'm':
                    return System.IO.Ports.Parity.Mark;
                case 's':
                    return System.IO.Ports.Parity.Space;
                default:
                    return System.IO.Ports.Parity.None;
            }
        }

        private static int ToInt(object value)
        {
            // Takes numbers or numeric strings, parsed with the invariant culture; null gives 0.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
