using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MeterSimulator
{
    /// <summary>
    /// The stand-in's holding registers, one 16-bit word per Modbus address, laid out from the
    /// register map (Register and Archive elements), and what it does when they are written:
    /// login check, CMD_* commands, clock, path signal, and its own logbook entries (a parameter
    /// write goes to log 2, or 3 for metrology registers; mode changes and other events to log 1).
    /// From its clock it writes the measurement-period, daily and monthly archives (4, 5, 6); it
    /// keeps the detailed status bits in step with its state and latches them into the summary.
    /// Values are big-endian words, high word first; STRING16 is Latin-1, first character high.
    /// </summary>
    internal sealed class Meter
    {
        internal const byte ReadFunction = 0x03;
        internal const byte WriteFunction = 0x10;

        /// <summary>Password register per user id 1..6 (design: Users enum values).</summary>
        private static readonly string[] PasswordRegisters =
            { null, "REG_PASSWORD_USER_1", "REG_PASSWORD_USER_2", "REG_PASSWORD_USER_3", "REG_PASSWORD_OWNER_1", "REG_PASSWORD_OWNER_2", "REG_PASSWORD_OWNER_3" };

        /// <summary>REG_ENABLE_USER bit per user id (users 2, 3, 5, 6), -1 = always enabled.</summary>
        private static readonly int[] EnableBits = { -1, -1, 0, 1, -1, 2, 3 };

        private readonly ushort[] _words = new ushort[65536];
        private readonly Register[] _registerAt = new Register[65536];
        private readonly bool[] _archiveArea = new bool[65536];
        private readonly Dictionary<string, Register> _registers = new Dictionary<string, Register>();
        private readonly Dictionary<int, Archive> _archives = new Dictionary<int, Archive>();
        private readonly Dictionary<int, Extremes> _extremes = new Dictionary<int, Extremes>();
        private long _clockOffset;
        private int _user;
        private DateTime _lastTick;
        private double _vbAtDayStart;

        public Meter(XDocument map)
        {
            foreach (XElement element in map.Root.Elements("Register"))
            {
                var register = new Register(element);
                _registers[register.Id] = register;
                for (int address = register.Address; address < register.Address + register.Size; address++)
                    _registerAt[address] = register;
                SetDefault(register, (string)element.Attribute("Default") ?? string.Empty);
            }

            foreach (XElement element in map.Root.Elements("Archive"))
            {
                var archive = new Archive(element);
                archive.MaxEntries = Math.Min((int)Get("REG_LOG" + archive.Index + "_ENTRY_MAX"), 20000 / archive.EntrySize);
                _archives[archive.Index] = archive;
                for (int address = archive.Start; address < archive.Start + archive.MaxEntries * archive.EntrySize / 2; address++)
                    _archiveArea[address] = true;
            }

            // The stand-in's hardware lock is open (bit 8 of the detailed status), as on a meter
            // opened for service, so adjustments can be written.
            Set("REG_SYS_STATUS_DETAIL", (uint)Get("REG_SYS_STATUS_DETAIL") | (1u << 8));
            ShowStatus();
            _lastTick = Clock();
            _vbAtDayStart = Get("REG_COUNTER_VB");
            for (int log = 4; log <= 6; log++)
                _extremes[log] = new Extremes(this);
        }

        /// <summary>
        /// An operator's input line "REG_KEY value" sets that register, as applying a reference
        /// pressure or temperature to the device would. Answers what it did.
        /// </summary>
        public string Input(string line)
        {
            string[] parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !_registers.TryGetValue(parts[0], out Register register))
                return "input: REG_KEY value";

            SetDefault(register, parts[1].Trim());
            foreach (Extremes extremes in _extremes.Values)
                extremes.Sample();
            return register.Id + " = " + (register.Type == "STRING16" ? parts[1].Trim() : Get(register).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Answers one request PDU (function code and data) with the reply PDU.
        /// </summary>
        public byte[] Handle(byte[] request)
        {
            Tick();
            byte function = request[0];
            if (function != ReadFunction && function != WriteFunction)
                return Error(function, 1);
            if (request.Length < 5)
                return Error(function, 3);

            int start = request[1] << 8 | request[2];
            int count = request[3] << 8 | request[4];
            if (function == ReadFunction)
                return request.Length == 5 && count >= 1 && count <= 125 ? Read(start, count) : Error(function, 3);

            if (count < 1 || count > 123 || request.Length != 6 + 2 * count || request[5] != 2 * count)
                return Error(function, 3);
            var values = new ushort[count];
            for (int i = 0; i < count; i++)
                values[i] = (ushort)(request[6 + 2 * i] << 8 | request[7 + 2 * i]);
            return Write(start, values);
        }

        private static byte[] Error(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }

        private byte[] Read(int start, int count)
        {
            for (int address = start; address < start + count; address++)
            {
                if (address > 65535 || (_registerAt[address] == null && !_archiveArea[address]))
                    return Error(ReadFunction, 2);
            }

            ShowClock();
            var reply = new byte[2 + 2 * count];
            reply[0] = ReadFunction;
            reply[1] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                reply[2 + 2 * i] = (byte)(_words[start + i] >> 8);
                reply[3 + 2 * i] = (byte)_words[start + i];
            }

            return reply;
        }

        /// <summary>
        /// Takes all words or none: every address must belong to a writable register, and every
        /// register touched must then hold a value within its Min/Max (and a login must match).
        /// </summary>
        private byte[] Write(int start, ushort[] values)
        {
            var touched = new List<Register>();
            for (int address = start; address < start + values.Length; address++)
            {
                Register register = address <= 65535 ? _registerAt[address] : null;
                if (register == null || !register.Writable)
                    return Error(WriteFunction, 2);
                if (!touched.Contains(register))
                    touched.Add(register);
            }

            uint[] before = touched.Select(Raw).ToArray();
            var saved = new ushort[values.Length];
            Array.Copy(_words, start, saved, 0, values.Length);
            Array.Copy(values, 0, _words, start, values.Length);
            if (!touched.All(IsAcceptable))
            {
                Array.Copy(saved, 0, _words, start, saved.Length);
                return Error(WriteFunction, 3);
            }

            for (int i = 0; i < touched.Count; i++)
                Act(touched[i], before[i]);
            ShowStatus();
            return new[] { WriteFunction, (byte)(start >> 8), (byte)start, (byte)(values.Length >> 8), (byte)values.Length };
        }

        private bool IsAcceptable(Register register)
        {
            if (register.Id == "REG_SET_USER_PWD")
                return IsPasswordRight((int)Get("REG_SET_USER_ID"), Raw(register));
            if (register.Id == "REG_RTC_DATE" || register.Id == "REG_RTC_TIME")
                return WrittenTime(register) != null;
            if (register.Type == "STRING16" || register.Min == null || register.Max == null)
                return true;

            double value = Get(register);
            if (register.Type == "FLOAT32")
                return value >= (float)register.Min && value <= (float)register.Max;
            return value >= register.Min && value <= register.Max;
        }

        /// <summary>
        /// User 0 (display) needs no password; 1..6 need the one in their password register and,
        /// for 2, 3, 5 and 6, their bit in REG_ENABLE_USER; other ids are refused.
        /// </summary>
        private bool IsPasswordRight(int user, uint password)
        {
            if (user == 0)
                return true;
            if (user >= PasswordRegisters.Length || !_registers.ContainsKey(PasswordRegisters[user]))
                return false;
            if (EnableBits[user] >= 0 && ((int)Get("REG_ENABLE_USER") >> EnableBits[user] & 1) == 0)
                return false;
            return password == (uint)Get(PasswordRegisters[user]);
        }

        private void Act(Register register, uint before)
        {
            string id = register.Id;
            if (id == "REG_SET_USER_PWD")
            {
                _user = (int)Get("REG_SET_USER_ID");
                return;
            }

            if (id == "REG_SET_USER_ID")
                return;
            if (id == "REG_SIGNAL_GETCHANNEL")
            {
                Sample((int)Get(register));
                return;
            }

            if (id == "REG_RTC_TIMESTAMP" || id == "REG_RTC_DATE" || id == "REG_RTC_TIME")
            {
                _clockOffset += (long)(WrittenTime(register).Value - Clock()).TotalSeconds;
                _lastTick = Clock();
                AppendEntry(1, 8);
                return;
            }

            if (!id.StartsWith("CMD_", StringComparison.Ordinal))
            {
                bool metrology = register.Access.Contains("WriteMetrologyLogbook");
                AppendEntry(metrology ? 3 : 2, metrology ? 7 : 6, register, before);
                return;
            }

            if (id == "CMD_SET_CONFIGMODE")
            {
                SetMode((int)Get(register));
                return;
            }

            if (Get(register) == 0)
                return;
            switch (id)
            {
                case "CMD_USER_LOGOUT":
                    _user = 0;
                    break;
                case "CMD_COUNTER_RESET_ALL":
                    foreach (Register counter in _registers.Values.Where(r => r.Id.StartsWith("REG_COUNTER_", StringComparison.Ordinal) && !r.IsParameter))
                        Set(counter, 0);
                    AppendEntry(1, 9);
                    break;
                case "CMD_RESET_SUMMARY_STATUS":
                    Set("REG_SYS_STATUS_DETAIL_SUM", Get("REG_SYS_STATUS_DETAIL"));
                    Set("REG_SYS_STATUS_DETAIL_RESET", (Clock() - DateTime.UnixEpoch).TotalSeconds);
                    break;
                case "CMD_PWR_BAT_1_CHANGE":
                case "CMD_PWR_BAT_2_CHANGE":
                    int battery = id[12] - '0';
                    Set("REG_PWR_BAT_" + battery + "_LEVEL", 100);
                    Set("REG_PWR_STATUS", (int)Get("REG_PWR_STATUS") & ~(1 << (battery - 1)));
                    AppendEntry(1, 18 + battery);
                    break;
                case "CMD_LCD_TEST":
                    // The display test shows nothing the tool can read back.
                    break;
                default:
                    if (id.StartsWith("CMD_LOG", StringComparison.Ordinal) && id.EndsWith("_CLEAR", StringComparison.Ordinal))
                        ClearLog(id[7] - '0');
                    break;
            }

            // A command register reads 0 again once the command is done.
            Set(register, 0);
        }

        /// <summary>
        /// Mode 0 operation, 1 configuration, 2 calibration: REG_SYS_STATUS bit0 = configuration,
        /// bit1 = calibration (calibration is within configuration). Each change is an event.
        /// </summary>
        private void SetMode(int mode)
        {
            int status = (int)Get("REG_SYS_STATUS");
            int old = (status & 2) != 0 ? 2 : status & 1;
            if (mode == old)
                return;

            Set("REG_SYS_STATUS", status & ~3 | (mode == 2 ? 3 : mode));
            ShowStatus();
            if (old == 2)
                AppendEntry(1, 5);
            if (old != 0 && mode == 0)
                AppendEntry(1, 3);
            if (old == 0)
                AppendEntry(1, 2);
            if (mode == 2)
                AppendEntry(1, 4);
        }

        /// <summary>
        /// Writes the next entry of log n at REG_LOGn_ENTRY_POS (a ring), laid out by the map's
        /// columns, and counts it in REG_LOGn_ENTRY_CNT and REG_LOGn_ENTRY_ID.
        /// </summary>
        private void AppendEntry(int log, int code, Register changed = null, uint before = 0, DateTime? time = null)
        {
            if (!_archives.TryGetValue(log, out Archive archive) || archive.MaxEntries == 0)
                return;

            string prefix = "REG_LOG" + log + "_ENTRY_";
            int position = (int)Get(prefix + "POS") % archive.MaxEntries;
            uint id = (uint)Get(prefix + "ID") + 1;
            bool secret = changed != null && changed.Id.StartsWith("REG_PASSWORD_", StringComparison.Ordinal);
            var entry = new byte[archive.EntrySize];
            foreach (Column column in archive.Columns)
            {
                double value;
                switch (column.Key)
                {
                    case "colID_ENTRY":
                        value = id;
                        break;
                    case "colDATE_TIME":
                        value = ((time ?? Clock()) - DateTime.UnixEpoch).TotalSeconds;
                        break;
                    case "colENTRY_TYPE":
                        value = code;
                        break;
                    case "colUSER":
                        value = _user;
                        break;
                    case "colENTRY_ADRESS":
                        value = changed == null ? 0 : changed.Address;
                        break;
                    case "colSYS_STATUS":
                        value = Get("REG_SYS_STATUS");
                        break;
                    case "colSTATUS_DETAIL":
                        value = Get("REG_SYS_STATUS_DETAIL");
                        break;
                    case "colOLDER_VALUE":
                        value = secret ? 0 : before;
                        break;
                    case "colNEW_VALUE":
                        value = changed == null || secret ? 0 : Raw(changed);
                        break;
                    case "colVM":
                        value = Get("REG_COUNTER_VM");
                        break;
                    case "colVB":
                        value = Get("REG_COUNTER_VB");
                        break;
                    case "colPRESSURE":
                        value = Get("REG_PRESSURE_AKT");
                        break;
                    case "colTEMPERATURE":
                        value = Get("REG_TEMPERATURE_AKT");
                        break;
                    case "colConversionFactor":
                        value = Get("REG_EVC_CONVERSION_FACTOR");
                        break;
                    case "colPMIN":
                        value = _extremes[log].PressureMin;
                        break;
                    case "colPMAX":
                        value = _extremes[log].PressureMax;
                        break;
                    case "colTMIN":
                        value = _extremes[log].TemperatureMin;
                        break;
                    case "colTMAX":
                        value = _extremes[log].TemperatureMax;
                        break;
                    case "colQMAX":
                        value = _extremes[log].FlowMax;
                        break;
                    case "colVBMAXDAY":
                        value = _extremes[log].BaseVolumeDayMax * Get("REG_COUNTER_RESOLUTION_BASE");
                        break;
                    default:
                        value = 0;
                        break;
                }

                int size = column.Type == "UINT32" || column.Type == "SINT32" || column.Type == "FLOAT32" ? 4 : 2;
                uint raw = ToRaw(column.Type, value);
                for (int i = 0; i < size && column.Offset + i < entry.Length; i++)
                    entry[column.Offset + i] = (byte)(raw >> (8 * (size - 1 - i)));
            }

            int address = archive.Start + position * archive.EntrySize / 2;
            for (int i = 0; i + 1 < entry.Length; i += 2)
                _words[address + i / 2] = (ushort)(entry[i] << 8 | entry[i + 1]);
            Set(prefix + "POS", (position + 1) % archive.MaxEntries);
            Set(prefix + "CNT", Math.Min(Get(prefix + "CNT") + 1, archive.MaxEntries));
            Set(prefix + "ID", id);
            ShowStatus();
        }

        /// <summary>
        /// Writes the archive entries of every boundary the clock passed since the last look: a
        /// measurement-period entry each REG_LOG_MEASURE_PERIOD minutes from midnight, a daily one
        /// at the gas hour (REG_LOG_GAS_HOUR), a monthly one at the gas hour of the gas day (REG_LOG_GAS_DAY).
        /// Each entry is stamped with its boundary; a clock set starts afresh from the new time.
        /// </summary>
        private void Tick()
        {
            DateTime now = Clock();
            foreach (Extremes extremes in _extremes.Values)
                extremes.Sample();

            int period = Math.Max(1, (int)Get("REG_LOG_MEASURE_PERIOD"));
            for (DateTime end = NextPeriodEnd(_lastTick, period); end <= now; end = NextPeriodEnd(end, period))
                AppendArchiveEntry(4, 16, end);

            int gasHour = (int)Get("REG_LOG_GAS_HOUR");
            DateTime day = _lastTick.Date.AddHours(gasHour);
            for (day = day > _lastTick ? day : day.AddDays(1); day <= now; day = day.AddDays(1))
            {
                double vb = Get("REG_COUNTER_VB");
                _extremes[6].BaseVolumeDayMax = Math.Max(_extremes[6].BaseVolumeDayMax, vb - _vbAtDayStart);
                _vbAtDayStart = vb;
                AppendArchiveEntry(5, 17, day);
            }

            DateTime month = new DateTime(_lastTick.Year, _lastTick.Month, (int)Get("REG_LOG_GAS_DAY")).AddHours(gasHour);
            for (month = month > _lastTick ? month : month.AddMonths(1); month <= now; month = month.AddMonths(1))
                AppendArchiveEntry(6, 18, month);
            _lastTick = now;
        }

        private static DateTime NextPeriodEnd(DateTime after, int period)
        {
            DateTime end = after.Date.AddMinutes(((int)after.TimeOfDay.TotalMinutes / period + 1) * period);
            return end < after.Date.AddDays(1) ? end : after.Date.AddDays(1);
        }

        private void AppendArchiveEntry(int log, int code, DateTime time)
        {
            AppendEntry(log, code, time: time);
            _extremes[log] = new Extremes(this);
        }

        /// <summary>
        /// Empties log n; its entry numbers go on.
        /// </summary>
        private void ClearLog(int log)
        {
            if (!_archives.TryGetValue(log, out Archive archive))
                return;

            Array.Clear(_words, archive.Start, archive.MaxEntries * archive.EntrySize / 2);
            Set("REG_LOG" + log + "_ENTRY_CNT", 0);
            Set("REG_LOG" + log + "_ENTRY_POS", 0);
        }

        /// <summary>
        /// REG_SYS_STATUS bit3: one of the logbooks 1..3 is full. REG_SYS_STATUS_DETAIL bit 9
        /// calibration mode, 10 configuration mode (also set in calibration mode), 11 output test
        /// active (REG_TEST_ACTIVATION), 16 event logbook full, 18 parameter logbook full; every
        /// detail bit set is latched into REG_SYS_STATUS_DETAIL_SUM. Worked out where the state
        /// changes: after each write, a mode change and a new logbook entry.
        /// </summary>
        private void ShowStatus()
        {
            bool full = _archives.Values.Any(a => a.Index <= 3 && IsFull(a.Index));
            int status = (int)Get("REG_SYS_STATUS");
            Set("REG_SYS_STATUS", full ? status | 8 : status & ~8);

            uint detail = (uint)Get("REG_SYS_STATUS_DETAIL") & ~(1u << 9 | 1u << 10 | 1u << 11 | 1u << 16 | 1u << 18);
            detail |= ((status & 2) != 0 ? 1u << 9 : 0) | ((status & 1) != 0 ? 1u << 10 : 0) | (Get("REG_TEST_ACTIVATION") != 0 ? 1u << 11 : 0)
                      | (IsFull(1) ? 1u << 16 : 0) | (IsFull(2) ? 1u << 18 : 0);
            Set("REG_SYS_STATUS_DETAIL", detail);
            Set("REG_SYS_STATUS_DETAIL_SUM", (uint)Get("REG_SYS_STATUS_DETAIL_SUM") | detail);
        }

        private bool IsFull(int log)
        {
            return _archives.TryGetValue(log, out Archive archive) && archive.MaxEntries > 0 && Get("REG_LOG" + log + "_ENTRY_CNT") >= archive.MaxEntries;
        }

        /// <summary>
        /// The signal of the selected channel, each sample a little-endian word: silence, then a 200 kHz sine decaying from the
        /// arrival sample on, sampled at 3 MHz (15 samples a period); arrival, height and the time
        /// of the first sample differ per channel. Samples past REG_SIGNAL_WINSIZE are 0.
        /// </summary>
        private void Sample(int channel)
        {
            int window = (int)Get("REG_SIGNAL_WINSIZE");
            double arrival = 150 + 10 * channel;
            double amplitude = 24000 * Math.Pow(0.93, channel);
            int sample = 0;
            for (int block = 1; block <= 10; block++)
            {
                if (!_registers.TryGetValue("REG_SIGNAL_DATA" + block, out Register data))
                    continue;
                for (int i = 0; i < data.Size; i++, sample++)
                {
                    double t = sample - arrival;
                    double value = sample < window && t >= 0 ? amplitude * Math.Exp(-t / 60) * Math.Sin(2 * Math.PI * t / 15) : 0;
                    // The tool reads each sample as a little-endian word: low byte first on the wire.
                    _words[data.Address + i] = BinaryPrimitives.ReverseEndianness((ushort)(short)Math.Round(value));
                }
            }

            Set("REG_SIGNAL_PRETIME", 100 + 5 * channel);
            Set("REG_SIGNAL_DEMODSAMPLE", arrival);
            Set("REG_SIGNAL_PHASESAMPLE", arrival + 7.5);
            Set("REG_SIGNAL_PHASEZERO", 0);
            Set("REG_SIGNAL_DATAREADY", 1);
        }

        /// <summary>The stand-in's clock: the host's UTC time plus what writes to the clock moved it.</summary>
        private DateTime Clock()
        {
            return DateTime.UtcNow.AddSeconds(_clockOffset);
        }

        /// <summary>The time a write to REG_RTC_TIMESTAMP, _DATE (ddMMyyyy) or _TIME (HHmmss) sets, or null if invalid.</summary>
        private DateTime? WrittenTime(Register register)
        {
            uint value = Raw(register);
            if (register.Id == "REG_RTC_TIMESTAMP")
                return DateTime.UnixEpoch.AddSeconds(value);

            bool isDate = register.Id == "REG_RTC_DATE";
            if (!DateTime.TryParseExact(value.ToString(isDate ? "D8" : "D6", CultureInfo.InvariantCulture), isDate ? "ddMMyyyy" : "HHmmss",
                                        CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime written))
                return null;
            return isDate ? written + Clock().TimeOfDay : Clock().Date + written.TimeOfDay;
        }

        private void ShowClock()
        {
            DateTime now = Clock();
            Set("REG_RTC_TIMESTAMP", (now - DateTime.UnixEpoch).TotalSeconds);
            Set("REG_RTC_DATE", now.Day * 1000000 + now.Month * 10000 + now.Year);
            Set("REG_RTC_TIME", now.Hour * 10000 + now.Minute * 100 + now.Second);
        }

        private void SetDefault(Register register, string text)
        {
            if (register.Type == "STRING16")
            {
                byte[] bytes = Encoding.Latin1.GetBytes(text);
                for (int i = 0; i < register.Size; i++)
                    _words[register.Address + i] = (ushort)((2 * i < bytes.Length ? bytes[2 * i] << 8 : 0) | (2 * i + 1 < bytes.Length ? bytes[2 * i + 1] : 0));
                return;
            }

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                Set(register, value);
            else if (register.Type == "CHAR" && text.Length > 0)
                Set(register, text[0]);
        }

        private uint Raw(Register register)
        {
            return register.Size >= 2 ? (uint)_words[register.Address] << 16 | _words[register.Address + 1] : _words[register.Address];
        }

        private double Get(Register register)
        {
            uint raw = Raw(register);
            switch (register.Type)
            {
                case "SINT16":
                    return (short)raw;
                case "SINT32":
                    return (int)raw;
                case "FLOAT32":
                    return BitConverter.Int32BitsToSingle((int)raw);
                default:
                    return raw;
            }
        }

        private double Get(string id)
        {
            return _registers.TryGetValue(id, out Register register) ? Get(register) : 0;
        }

        private void Set(Register register, double value)
        {
            uint raw = ToRaw(register.Type, value);
            if (register.Size >= 2)
            {
                _words[register.Address] = (ushort)(raw >> 16);
                _words[register.Address + 1] = (ushort)raw;
            }
            else
            {
                _words[register.Address] = (ushort)raw;
            }
        }

        private void Set(string id, double value)
        {
            if (_registers.TryGetValue(id, out Register register))
                Set(register, value);
        }

        private static uint ToRaw(string type, double value)
        {
            switch (type)
            {
                case "FLOAT32":
                    return (uint)BitConverter.SingleToInt32Bits((float)value);
                case "SINT16":
                    return (ushort)(short)value;
                case "SINT32":
                    return (uint)(int)value;
                default:
                    return (uint)(long)value;
            }
        }

        private sealed class Register
        {
            public Register(XElement element)
            {
                Id = (string)element.Attribute("Id");
                Address = int.Parse((string)element.Attribute("Address"), CultureInfo.InvariantCulture);
                Type = (string)element.Attribute("Type");
                string size = (string)element.Attribute("Size");
                Size = !string.IsNullOrEmpty(size) ? int.Parse(size, CultureInfo.InvariantCulture)
                           : Type == "UINT32" || Type == "SINT32" || Type == "FLOAT32" ? 2 : 1;
                Access = (string)element.Attribute("Access") ?? string.Empty;
                IsParameter = element.Attribute("Parameter") != null;
                Min = Limit((string)element.Attribute("Min"));
                Max = Limit((string)element.Attribute("Max"));
            }

            public string Id { get; }

            public int Address { get; }

            public int Size { get; }

            public string Type { get; }

            public string Access { get; }

            public bool Writable
            {
                get { return Access.Contains("Write"); }
            }

            public bool IsParameter { get; }

            public double? Min { get; }

            public double? Max { get; }

            private static double? Limit(string text)
            {
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : (double?)null;
            }
        }

        /// <summary>
        /// The lowest and highest pressure and temperature and the highest flow rate since the
        /// last entry of an archive, sampled at each request and operator input, and for the
        /// monthly archive the largest daily increase of the base volume counter (in counts).
        /// </summary>
        private sealed class Extremes
        {
            private readonly Meter _meter;

            public Extremes(Meter meter)
            {
                _meter = meter;
                PressureMin = PressureMax = meter.Get("REG_PRESSURE_AKT");
                TemperatureMin = TemperatureMax = meter.Get("REG_TEMPERATURE_AKT");
                FlowMax = meter.Get("REG_FLOWRATE_ACTUAL");
            }

            public double PressureMin { get; private set; }

            public double PressureMax { get; private set; }

            public double TemperatureMin { get; private set; }

            public double TemperatureMax { get; private set; }

            public double FlowMax { get; private set; }

            public double BaseVolumeDayMax { get; set; }

            public void Sample()
            {
                double pressure = _meter.Get("REG_PRESSURE_AKT");
                double temperature = _meter.Get("REG_TEMPERATURE_AKT");
                PressureMin = Math.Min(PressureMin, pressure);
                PressureMax = Math.Max(PressureMax, pressure);
                TemperatureMin = Math.Min(TemperatureMin, temperature);
                TemperatureMax = Math.Max(TemperatureMax, temperature);
                FlowMax = Math.Max(FlowMax, _meter.Get("REG_FLOWRATE_ACTUAL"));
            }
        }

        private sealed class Archive
        {
            public Archive(XElement element)
            {
                Index = int.Parse((string)element.Attribute("Index"), CultureInfo.InvariantCulture);
                EntrySize = int.Parse((string)element.Attribute("EntrySize"), CultureInfo.InvariantCulture);
                Columns = element.Elements("Column").Select(c => new Column
                                                                 {
                                                                     Key = (string)c.Attribute("Key"),
                                                                     Type = (string)c.Attribute("Type"),
                                                                     Offset = int.Parse((string)c.Attribute("Offset"), CultureInfo.InvariantCulture)
                                                                 }).ToList();
            }

            public int Index { get; }

            /// <summary>First address of the entries: (Index - 1) * 10000.</summary>
            public int Start
            {
                get { return (Index - 1) * 10000; }
            }

            public int EntrySize { get; }

            public int MaxEntries { get; set; }

            public List<Column> Columns { get; }
        }

        private sealed class Column
        {
            public string Key { get; set; }

            public string Type { get; set; }

            public int Offset { get; set; }
        }
    }
}
