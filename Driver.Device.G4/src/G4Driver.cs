/*
 * Loads an XML register map into a cache of RegisterInfoSet objects, then reads and writes meter
 * registers through a communication driver passed in on each call. The map holds registers sorted
 * by address, group memberships, archive layouts, entry-type keys and command steps. Reads pack
 * readable registers at consecutive addresses into blocks {start, count, idents}; ReadBlock
 * fetches each block, and StoreWire reverses its bytes into each register's raw buffer and value.
 * Writes go the other way: IsValueInRange, then ToWire, SetValue and StoreWire. Long jobs compare
 * a stop counter against the value they saw at their start. Execute dispatches commands and
 * reports them through OnWork and OnError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.Trace;

namespace Norvatec.FlowGate500.Driver.Device.G4
{
    /// <summary>
    /// Device driver of the FLOWgate500: keeps the register cache built from a register map file
    /// (RegisterMap_V&lt;interface version&gt;.xml) and talks to the meter through the communication driver
    /// passed in per call. The communication driver answers GetValue(start, count) with the wire
    /// bytes (big-endian words, high word first) or null, and SetValue(start, bytes) with an error
    /// code, 0 for success.
    /// A register's ValRegisterByteRawBuffer holds its wire bytes reversed, i.e. the value's bytes in
    /// little-endian order, as RegisterInfoSet's TypeString16 and PathSignal read it.
    /// </summary>
    public class G4Driver : IDeviceDriver
    {
        /// <summary>
        /// Error codes of the driver itself. Codes below 200 come from the communication driver
        /// (Modbus exception codes, 100 timeout, 101 bad reply, 102 port not open).
        /// </summary>
        public const int ErrorUnknownRegister = 200;
        /// <summary>
        /// Set on a register by SetDeviceValue when the value fails the range check or the type
        /// conversion; nothing is sent to the meter then.
        /// </summary>
        public const int ErrorInvalidValue = 201;
        /// <summary>
        /// Returned by ExecuteMapCommand when the loaded map lists no steps for the requested
        /// command.
        /// </summary>
        public const int ErrorCommandNotSupported = 202;
        /// <summary>
        /// Returned by the long jobs when the stop counter moved since they started, or when the
        /// archive stop flag is set.
        /// </summary>
        public const int ErrorAborted = 203;
        /// <summary>
        /// Fallback from CommError when the communication driver reports no code of its own. Also
        /// used when the path signal never becomes ready, and when the archive layout does not
        /// match the meter.
        /// </summary>
        public const int ErrorNoData = 204;
        /// <summary>
        /// Returned by Execute when a parameter has the wrong type or does not parse as an integer.
        /// </summary>
        public const int ErrorBadParameter = 205;

        /// <summary>
        /// Most registers one Modbus read (FC 03) may carry.
        /// </summary>
        public const int MaxWordsPerRead = 125;

        /// <summary>
        /// Marker kept in SpecialDatatypeFl500 for STRING16 registers. Such registers skip the
        /// numeric conversion in StoreWire and ToWire; their text is handled by RegisterInfoSet's
        /// own string handling.
        /// </summary>
        private const string TypeString16 = "TypeString16";
        /// <summary>
        /// With the 100 ms interval, DATAREADY is read up to 51 times with 50 sleeps between the
        /// reads, so the wait lasts at least 5 s before ErrorNoData.
        /// </summary>
        private const int SignalReadyPolls = 50;
        private const int SignalReadyPollIntervalMs = 100;

        /// <summary>
        /// Order of the '-' separated fields of REG_DEVICE_TYPEKEY.
        /// </summary>
        private static readonly string[] TypeKeyFields =
            {
                "DeviceType", "NominalDiameterBow", "NominalDiameterCartridge", "Qmax", "MeasureRangeRatio",
                "PressureAndFlangeNorm", "FlangeDimension", "SealingFace", "MaterialBow", "MaterialApprovalNorm",
                "Surface", "FlowingDirection", "SensorType", "EvcSensors", "PressuresensorRange",
                "PressuresensorThreadtype", "TemperatureSensorThreadtype", "PowerSupply", "IOFeatures", "Connector",
                "ExCertificate", "DeviceConditions"
            };

        /// <summary>
        /// Read in one ReadBlocks call once DATAREADY is 1. Identifiers the map lacks are dropped,
        /// and Pack merges those at consecutive addresses into shared blocks.
        /// </summary>
        private static readonly string[] SignalRegisters =
            {
                RegKey.REG_SIGNAL_GETCHANNEL, RegKey.REG_SIGNAL_DATAREADY, RegKey.REG_SIGNAL_WINSIZE,
                RegKey.REG_SIGNAL_DEMODSAMPLE, RegKey.REG_SIGNAL_PHASESAMPLE, RegKey.REG_SIGNAL_PHASEZERO,
                RegKey.REG_SIGNAL_PRETIME, RegKey.REG_SIGNAL_DATA1, RegKey.REG_SIGNAL_DATA2, RegKey.REG_SIGNAL_DATA3,
                RegKey.REG_SIGNAL_DATA4, RegKey.REG_SIGNAL_DATA5, RegKey.REG_SIGNAL_DATA6, RegKey.REG_SIGNAL_DATA7,
                RegKey.REG_SIGNAL_DATA8, RegKey.REG_SIGNAL_DATA9, RegKey.REG_SIGNAL_DATA10
            };

        /// <summary>
        /// Lookup by identifier, plus the standard and temporary read-table flags. LoadDrvFile
        /// replaces it as a whole, so flags set before a reload are gone afterwards.
        /// </summary>
        private RegisterCache cache = new RegisterCache();
        /// <summary>
        /// The same objects as in cache, sorted by RegisterNumber.
        /// GetCachedRegisterInfoSetCollection(group) and the parameter and sync lists rely on this
        /// order.
        /// </summary>
        private List<RegisterInfoSet> registers = new List<RegisterInfoSet>();
        /// <summary>
        /// The map's Groups attribute per identifier, consulted only by IsInGroup for groups that
        /// are not derived from flags or read tables.
        /// </summary>
        private Dictionary<string, HashSet<RegisterGroup>> groups = new Dictionary<string, HashSet<RegisterGroup>>();
        /// <summary>
        /// Keyed by the archive's Index attribute, which DownloadArchive matches against LogIndex
        /// (1 to 6).
        /// </summary>
        private Dictionary<int, ArchiveLayout> archiveLayouts = new Dictionary<int, ArchiveLayout>();
        /// <summary>
        /// Entry-type code to resource key, used to translate the entry type column of an archive.
        /// </summary>
        private Dictionary<int, string> entryKeys = new Dictionary<int, string>();
        /// <summary>
        /// Steps as (command, register identifier, value text), kept in map file order so
        /// ExecuteMapCommand writes them in that order.
        /// </summary>
        private List<Tuple<DeviceCommand, string, string>> commands = new List<Tuple<DeviceCommand, string, string>>();
        /// <summary>
        /// An empty Version until a map loads; afterwards it holds the map's Version attribute,
        /// which every event also carries.
        /// </summary>
        private Version version = new Version();
        /// <summary>
        /// Only reported back by the getter; running jobs watch stopRequests, not this flag.
        /// </summary>
        private volatile bool stoppAllProcesses;
        /// <summary>
        /// Incremented on every true assignment. Each long job copies it at its start and aborts
        /// once it differs. Example: the counter is 3 when a read begins; a stop makes it 4; the
        /// check before the next block sees 4 ≠ 3 and returns ErrorAborted. A stop set before a job
        /// begins therefore does not affect that job.
        /// </summary>
        private int stopRequests;
        /// <summary>
        /// Set only by StopArchiveDownload and cleared at the start of each DownloadArchive, so
        /// only a call made during a download stops it.
        /// </summary>
        private volatile bool stopArchiveDownload;

        /// <summary>
        /// Raised only by Execute, with the command and its error code, when a command ends with a
        /// non-zero error.
        /// </summary>
        public event EventHandler<OnDriverEventArgs> OnError;

        public event EventHandler<OnDriverEventArgs> OnShutDownDriver;

        public event EventHandler<OnDriverEventArgs> OnStartDriver;

        /// <summary>
        /// Carries Start, InProgress and final results with {step, total} for long jobs, and
        /// CacheUpdated with the identifiers touched; handlers run on the calling thread.
        /// </summary>
        public event EventHandler<OnDriverEventArgs> OnWork;

        public string Name
        {
            // Also passed as the sender name in every event this driver raises.
            get { return "G4Driver"; }
        }

        public DriverType Type
        {
            get { return DriverType.Device; }
        }

        public Version Version
        {
            get { return version; }
        }

        /// <summary>
        /// Written by ReadBlocks, WriteValueList and DownloadArchive, so a job started on this
        /// instance overwrites the values of any job running at the same time.
        /// </summary>
        public long CurrentStep { get; set; }

        public long TotalSteps { get; set; }

        /// <summary>
        /// Setting it aborts the long jobs (register collections, value lists, archives, path
        /// signal) that are running then. Single register reads and writes still run, so a logout
        /// can be sent after a stop. The repository hands this driver to every meter, so a job
        /// begun after the stop, e.g. another meter's read cycle, runs.
        /// </summary>
        public bool StoppAllProcesses
        {
            get { return stoppAllProcesses; }
            set
            {
                // Stored as given so the getter reports the last assignment, false included.
                stoppAllProcesses = value;
                // A false assignment leaves the counter alone, so it cannot undo a stop that a
                // running job has already seen.
                if (value)
                {
                    // Interlocked keeps every concurrent stop request counted.
                    Interlocked.Increment(ref stopRequests);
                }
            }
        }

        #region Register map

        /// <summary>
        /// Reads the register map. On a missing or invalid file the previous map stays and the
        /// result is false.
        /// </summary>
        public bool LoadDrvFile(string fullDrvName)
        {
            // Any exception while parsing lands in the catch below. This covers bad XML, a missing
            // numeric attribute, an unknown enum name and duplicate keys.
            try
            {
                XElement root = XDocument.Load(fullDrvName).Root;
                // LocalName ignores any XML namespace, but the root element must be named
                // RegisterMap.
                if (root == null || root.Name.LocalName != "RegisterMap")
                {
                    return false;
                }

                // Everything is built in locals first and assigned to the fields only after the
                // whole file has parsed, so a failure partway keeps the previous map complete.
                var newCache = new RegisterCache();
                var newRegisters = new List<RegisterInfoSet>();
                var newGroups = new Dictionary<string, HashSet<RegisterGroup>>();
                foreach (XElement element in root.Elements("Register"))
                {
                    RegisterInfoSet regSet = ParseRegister(element);
                    newCache.Add(regSet);
                    newRegisters.Add(regSet);
                    // Groups is a comma list of RegisterGroup names parsed case-sensitively; a
                    // missing attribute yields an empty set, and a repeated identifier overwrites
                    // the earlier set.
                    newGroups[regSet.Identifier] = new HashSet<RegisterGroup>(
                        Split((string)element.Attribute("Groups")).Select(g => (RegisterGroup)Enum.Parse(typeof(RegisterGroup), g)));
                }

                // Sorting by address serves both the overlap check below and the address order of
                // group queries.
                newRegisters = newRegisters.OrderBy(r => r.RegisterNumber).ToList();
                // Example: a register at 100 of size 2 occupies 100 and 101. A next register at
                // 101 gives 101 < 102 and throws; one at 102 passes. Gaps between registers are
                // allowed.
                for (int i = 1; i < newRegisters.Count; i++)
                {
                    if (newRegisters[i].RegisterNumber < newRegisters[i - 1].RegisterNumber + newRegisters[i - 1].RegisterSize)
                    {
                        throw new FormatException("Registers overlap: " + newRegisters[i].Identifier);
                    }
                }

                // Dictionary.Add throws on a repeated archive Index, which fails the whole load.
                var newLayouts = new Dictionary<int, ArchiveLayout>();
                foreach (XElement element in root.Elements("Archive"))
                {
                    ArchiveLayout layout = ParseArchive(element);
                    newLayouts.Add(layout.Index, layout);
                }

                // A repeated Code throws; a missing Code makes ParseInt throw; a missing Key is
                // stored as null.
                var newEntryKeys = root.Elements("Entry").ToDictionary(e => ParseInt(e, "Code"), e => (string)e.Attribute("Key"));

                var newCommands = new List<Tuple<DeviceCommand, string, string>>();
                // Each command step must name a register of the new map and a DeviceCommand
                // member; its Value text may be absent.
                foreach (XElement element in root.Elements("Command"))
                {
                    string register = (string)element.Attribute("Register");
                    if (newCache.GetRegisterInfo(register) == null)
                    {
                        throw new FormatException("Unknown command register: " + register);
                    }

                    newCommands.Add(Tuple.Create((DeviceCommand)Enum.Parse(typeof(DeviceCommand), (string)element.Attribute("Name")),
                                                 register, (string)element.Attribute("Value")));
                }

                // Version.Parse throws on a missing or malformed Version attribute; it runs before
                // any field is assigned, so the old map still stays.
                version = Version.Parse((string)root.Attribute("Version"));
                cache = newCache;
                registers = newRegisters;
                groups = newGroups;
                archiveLayouts = newLayouts;
                entryKeys = newEntryKeys;
                commands = newCommands;
                return true;
            }
            catch (Exception ex)
            {
                // Only the file name and the exception message are traced; the caller sees just
                // false.
                Tracer.Trace(TraceLevel.Error, "G4Driver", "LoadDrvFile", fullDrvName + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// One map serves every firmware of its interface version, so there is nothing to build
        /// beyond the loaded map.
        /// </summary>
        public bool BuildCache(string firmware)
        {
            // The firmware text is not used; the result only tells whether a map with at least one
            // register is loaded.
            return registers.Count > 0;
        }

        /// <summary>
        /// Forgets all values read and the read tables; the map stays.
        /// </summary>
        public void ResetCache()
        {
            // Cached FIFOs stay attached, and only the values, timestamps and errors are reset.
            foreach (RegisterInfoSet regSet in registers)
            {
                // A zero-filled buffer of two bytes per register word, the same size StoreWire
                // fills.
                regSet.ValRegisterByteRawBuffer = new byte[regSet.RegisterSize * 2];
                regSet.ValAct = null;
                // With Initialized false, CachedOrDefault falls back to the map default for this
                // register.
                regSet.Initialized = false;
                // default(DateTime), i.e. DateTime.MinValue, marks the value as never read.
                regSet.Timestamp = new DateTime();
                regSet.TransitionError = TransitionError.None;
            }

            // Emptying both read tables leaves the StandardReadTable and TemporaryReadTable groups
            // empty until they are filled again.
            cache.ClearAllStandardReadFlags();
            cache.ClearAllTemporaryReadFlags();
        }

        private static RegisterInfoSet ParseRegister(XElement element)
        {
            // Type is the map's type name; STRING16 is recognised below by that name.
            string typeName = (string)element.Attribute("Type");
            Type dataType = TypeConversion.ConvertToNetTypesByName(typeName);
            // The least number of words the type needs; a Size attribute may ask for more but not
            // less.
            int minSize = TypeConversion.ConverToModbusRegCount(dataType);
            // Without Size the register is exactly as long as its type.
            int size = element.Attribute("Size") != null ? ParseInt(element, "Size") : minSize;
            // One unit text serves the device, display and current unit, and one format serves
            // both the SI and the US output.
            string unit = (string)element.Attribute("Unit") ?? string.Empty;
            string format = (string)element.Attribute("Format") ?? string.Empty;
            // A non-empty Parameter attribute puts the register into the parameter list.
            string section = (string)element.Attribute("Parameter") ?? string.Empty;

            // Access must name RegisterAccessFlags members (Enum.Parse accepts a comma list of
            // flags); the optional conversions default to their enum value 0.
            var regSet = new RegisterInfoSet
                             {
                                 Identifier = (string)element.Attribute("Id"),
                                 RegisterNumber = ParseInt(element, "Address"),
                                 RegisterSize = size,
                                 DataType = dataType,
                                 SpecialDatatypeFl500 = typeName == "STRING16" ? TypeString16 : string.Empty,
                                 Access = (RegisterAccessFlags)Enum.Parse(typeof(RegisterAccessFlags), (string)element.Attribute("Access")),
                                 DeviceUnit = unit,
                                 DisplayUnit = unit,
                                 CurrentUnit = unit,
                                 GuiOutputFormatSi = format,
                                 GuiOutputFormatUs = format,
                                 Description = (string)element.Attribute("Description") ?? string.Empty,
                                 ParameterSection = section,
                                 IsParameter = section.Length > 0,
                                 IsReadOnSync = (bool?)element.Attribute("ReadOnSync") ?? false,
                                 ValueConversion = ParseEnum<ValueConversionType>(element, "ValueConversion"),
                                 UnitConversion = ParseEnum<UnitConversionType>(element, "UnitConversion"),
                                 TypeConversion = ParseEnum<MeterTypeConversionType>(element, "TypeConversion"),
                                 ValRegisterByteRawBuffer = new byte[size * 2]
                             };

            // Example: address 65532 with size 4 reaches word 65535 and passes, while 65534 with
            // size 4 would need 65537 and throws. Sizes above 125 are refused so one read can
            // always carry a whole register.
            if (regSet.Identifier == null || size < minSize || size > MaxWordsPerRead ||
                regSet.RegisterNumber < 0 || regSet.RegisterNumber + size > 65536)
            {
                throw new FormatException("Bad register: " + regSet.Identifier);
            }

            // A STRING16 default stays text; numeric limits and defaults are parsed with the
            // invariant culture, so a decimal point is always '.'.
            if (regSet.SpecialDatatypeFl500 == TypeString16)
            {
                regSet.ValDef = (string)element.Attribute("Default") ?? string.Empty;
            }
            else
            {
                // A missing Min or Max becomes null, which IsValueInRange treats as an open bound.
                regSet.ValLo = ParseInvariant(dataType, (string)element.Attribute("Min"));
                regSet.ValHi = ParseInvariant(dataType, (string)element.Attribute("Max"));
                regSet.ValDef = ParseInvariant(dataType, (string)element.Attribute("Default"));
            }

            // The ValAct assignment in the constructor marked the set as read; it is not.
            regSet.Initialized = false;

            // The Item children form the editor list: their count goes to IsEditorListAvailable,
            // and each Value, En and De text is stored at the same index.
            List<XElement> items = element.Elements("Item").ToList();
            regSet.IsEditorListAvailable = items.Count;
            for (int i = 0; i < items.Count; i++)
            {
                regSet.EditorNumbers[i] = (string)items[i].Attribute("Value");
                regSet.EditorStringsEn[i] = (string)items[i].Attribute("En");
                regSet.EditorStringsDe[i] = (string)items[i].Attribute("De");
            }

            return regSet;
        }

        private static ArchiveLayout ParseArchive(XElement element)
        {
            // EntrySize is in bytes; it is checked only after all columns have been read.
            var layout = new ArchiveLayout { Index = ParseInt(element, "Index"), EntrySize = ParseInt(element, "EntrySize") };
            foreach (XElement column in element.Elements("Column"))
            {
                var archiveColumn = new ArchiveColumn
                                        {
                                            Key = (string)column.Attribute("Key"),
                                            DataType = TypeConversion.ConvertToNetTypesByName((string)column.Attribute("Type")),
                                            Offset = ParseInt(column, "Offset"),
                                            ValueConversion = ParseEnum<ValueConversionType>(column, "ValueConversion")
                                        };
                // Example: with EntrySize 16, a 2-word column at byte offset 14 needs bytes 14 to
                // 17 and throws; at offset 12 it ends exactly at byte 16 and passes.
                if (archiveColumn.Offset + 2 * TypeConversion.ConverToModbusRegCount(archiveColumn.DataType) > layout.EntrySize)
                {
                    throw new FormatException("Column outside the entry: " + archiveColumn.Key);
                }

                layout.Columns.Add(archiveColumn);
            }

            // The entry size must be positive, even (whole words) and at most 250 bytes, so one
            // entry always fits in a single read.
            if (layout.EntrySize <= 0 || layout.EntrySize % 2 != 0 || layout.EntrySize / 2 > MaxWordsPerRead)
            {
                throw new FormatException("Bad entry size of archive " + layout.Index);
            }

            return layout;
        }

        private static int ParseInt(XElement element, string name)
        {
            // A missing attribute gives null, which int.Parse rejects with an exception that
            // LoadDrvFile catches.
            return int.Parse((string)element.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static T ParseEnum<T>(XElement element, string name) where T : struct
        {
            string text = (string)element.Attribute(name);
            // A missing or empty attribute gives default(T), the enum member with value 0;
            // otherwise the name must match case-sensitively.
            return string.IsNullOrEmpty(text) ? default(T) : (T)Enum.Parse(typeof(T), text);
        }

        private static object ParseInvariant(Type dataType, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // char limits are written as a byte number, so for example "200" gives the char with
            // code 200, and text outside 0 to 255 throws.
            if (dataType == typeof(char))
            {
                return (char)byte.Parse(text, CultureInfo.InvariantCulture);
            }

            // Invariant culture makes the map read the same whatever culture the program runs in.
            return Convert.ChangeType(text, dataType, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<string> Split(string list)
        {
            // Null gives no items, and blanks around and between commas are dropped: " a, ,b"
            // yields "a" and "b".
            return (list ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);
        }

        #endregion

        #region Cache

        public RegisterInfoSet GetCacheValue(string regIdent)
        {
            // A null identifier gives null without a lookup.
            return regIdent == null ? null : cache.GetRegisterInfo(regIdent);
        }

        public RegisterInfoSet SetCacheValue(string regIdent, object value, DateTime changedTime)
        {
            // Only the cached value and time change; nothing is written to the meter, and an
            // unknown identifier returns null.
            RegisterInfoSet regSet = GetCacheValue(regIdent);
            if (regSet != null)
            {
                regSet.ActualValue = value;
                regSet.Timestamp = changedTime;
            }

            return regSet;
        }

        /// <summary>
        /// The registers of a group, ordered by Modbus address.
        /// </summary>
        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup regGroup)
        {
            // registers is kept sorted, so the result is in address order.
            return registers.Where(r => IsInGroup(r, regGroup)).ToList();
        }

        /// <summary>
        /// The named registers, ordered by Modbus address; unknown names are skipped.
        /// </summary>
        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(IList<string> regInfoSetCollection)
        {
            // Distinct drops names that lead to the same set, and the caller's order is replaced
            // by address order.
            return regInfoSetCollection.Select(GetCacheValue).Where(r => r != null).Distinct().OrderBy(r => r.RegisterNumber).ToList();
        }

        private bool IsInGroup(RegisterInfoSet regSet, RegisterGroup regGroup)
        {
            switch (regGroup)
            {
                // The built-in groups come from the register's flags, access rights or read-table
                // membership; any other group is looked up in the map's Groups lists.
                case RegisterGroup.AllRegisters:
                    return true;
                case RegisterGroup.Parameters:
                    return regSet.IsParameter;
                case RegisterGroup.ReadOnSync:
                    return regSet.IsReadOnSync;
                case RegisterGroup.StandardReadTable:
                    // Read-table membership lives in cache, so these groups change with the Add
                    // and Clear calls below.
                    return cache.IsStandardRead(regSet.Identifier);
                case RegisterGroup.TemporaryReadTable:
                    return cache.IsTemporaryRead(regSet.Identifier);
                case RegisterGroup.TemporaryAndStandardReadTable:
                    return cache.IsStandardRead(regSet.Identifier) || cache.IsTemporaryRead(regSet.Identifier);
                case RegisterGroup.ReadGuest:
                    return (regSet.Access & RegisterAccessFlags.ReadGuest) != 0;
                case RegisterGroup.ReadUser:
                    return (regSet.Access & RegisterAccessFlags.ReadUser) != 0;
                default:
                    // LoadDrvFile adds a groups entry for every register it loads, so this lookup
                    // finds every identifier of the current map.
                    return groups[regSet.Identifier].Contains(regGroup);
            }
        }

        /// <summary>
        /// The read-table methods below pass straight to cache; ResetCache and LoadDrvFile empty
        /// those tables.
        /// </summary>
        public void AddStandardReadRegisterCollection(IList<string> registerIdentCollection)
        {
            cache.AddStandardReadRegisterCollection(registerIdentCollection);
        }

        public void AddTemporaryReadRegisterCollection(IList<string> registerIdentCollection)
        {
            cache.AddTemporaryReadRegisterCollection(registerIdentCollection);
        }

        public void ClearAllStandardReadFlags()
        {
            cache.ClearAllStandardReadFlags();
        }

        public void ClearAllTemporaryReadFlags()
        {
            cache.ClearAllTemporaryReadFlags();
        }

        public void SetStandardReadFlag(string regIdent)
        {
            cache.AddStandardReadRegister(regIdent);
        }

        public void SetTemporaryReadFlag(string registerIdent)
        {
            cache.AddTemporaryReadRegister(registerIdent);
        }

        public FifoData CreateRegisterFifo(string ident, TimeSpan maxTimeWindow)
        {
            // The FIFO is stored on the register, and StoreWire adds every later read or written
            // value to it; an unknown identifier creates nothing and returns null.
            return SetFifo(ident, new FifoData(maxTimeWindow));
        }

        public FifoData CreateRegisterFifo(string ident, int maxRecords)
        {
            return SetFifo(ident, new FifoData(maxRecords));
        }

        public FifoData GetRegisterFifo(string ident)
        {
            RegisterInfoSet regSet = GetCacheValue(ident);
            return regSet == null ? null : regSet.ValueFifo;
        }

        public void DisposeRegisterFifo(string ident)
        {
            // Detaching sets the register's FIFO to null, so later reads stop feeding it.
            SetFifo(ident, null);
        }

        /// <summary>
        /// Shared by create and dispose, it returns the FIFO that was set, or null for an unknown
        /// identifier.
        /// </summary>
        private FifoData SetFifo(string ident, FifoData fifo)
        {
            RegisterInfoSet regSet = GetCacheValue(ident);
            if (regSet == null)
            {
                return null;
            }

            regSet.ValueFifo = fifo;
            return fifo;
        }

        /// <summary>
        /// Strings must fit the register; numbers must parse (current culture for text) and lie
        /// within Min and Max of the map.
        /// </summary>
        public bool IsValueInRange(string regIdent, object value)
        {
            RegisterInfoSet regSet = GetCacheValue(regIdent);
            if (regSet == null || value == null)
            {
                // An unknown register or a null value is always out of range, which makes
                // SetDeviceValue refuse the write.
                return false;
            }

            if (regSet.SpecialDatatypeFl500 == TypeString16)
            {
                // Example: an 8-word string register accepts up to 16 characters.
                return Convert.ToString(value, CultureInfo.CurrentCulture).Length <= regSet.RegisterSize * 2;
            }

            double number;
            // A number goes through current-culture text, so in a culture with a decimal comma
            // "1,5" parses and the double 1.5 round-trips as well.
            if (!double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                return false;
            }

            // Both limits are compared as double; a missing limit leaves that side open.
            return (regSet.ValLo == null || number >= ToDouble(regSet.ValLo)) &&
                   (regSet.ValHi == null || number <= ToDouble(regSet.ValHi));
        }

        private static double ToDouble(object limit)
        {
            // char limits are compared by their character code.
            return limit is char ? (char)limit : Convert.ToDouble(limit, CultureInfo.InvariantCulture);
        }

        public DeviceTypeKey GetCacheDeviceTypeKey()
        {
            var typeKey = new DeviceTypeKey();
            RegisterInfoSet regSet = GetCacheValue(RegKey.REG_DEVICE_TYPEKEY);
            // A missing register or a value that is not a string gives an empty text, and then
            // every field below becomes empty.
            string[] parts = ((regSet == null ? null : regSet.ActualValue as string) ?? string.Empty).Split('-');

            // Fields are taken by position among the 22 names: missing parts become empty, extra
            // parts are ignored, and each part is trimmed.
            for (int i = 0; i < TypeKeyFields.Length; i++)
            {
                string part = i < parts.Length ? parts[i].Trim() : string.Empty;
                if (TypeKeyFields[i] == "IOFeatures")
                {
                    DeviceTypeKey.IOTypeFeature feature;
                    // IOFeatures is parsed ignoring case, and text that is no member becomes
                    // Unknown.
                    typeKey.IOFeatures = Enum.TryParse(part, true, out feature) ? feature : DeviceTypeKey.IOTypeFeature.Unknown;
                }
                else
                {
                    // Every other field is set as a string through reflection on the DeviceTypeKey
                    // property of that exact name.
                    typeof(DeviceTypeKey).GetProperty(TypeKeyFields[i]).SetValue(typeKey, part, null);
                }
            }

            return typeKey;
        }

        #endregion

        #region Counters and units

        /// <summary>
        /// Counter registers hold counts: the value is counts x resolution (REG_COUNTER_RESOLUTION_MEAS
        /// for Vm, _BASE for Vb), shown with REG_COUNTER_DIGITS integer digits and as many decimals as
        /// the resolution has.
        /// </summary>
        public string FormatCounterValue(ValueConversionType valueConversionType, object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Values that are not counters are shown as plain current-culture text.
            if (!IsCounter(valueConversionType))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }

            double resolution = CounterResolution(valueConversionType);
            // Example: counts 123456 at resolution 0.01 give 1234.56; with REG_COUNTER_DIGITS 3
            // the modulo by 10^3 leaves 234.56, which is shown with two decimals as the counter
            // display would.
            double counter = CounterValue(valueConversionType, value) % Math.Pow(10, Convert.ToInt32(CachedOrDefault(RegKey.REG_COUNTER_DIGITS)));
            return counter.ToString("F" + CounterDecimals(resolution), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Turns a counter text (current culture) back into counts; text that is no number comes
        /// back unchanged.
        /// </summary>
        public object ReformatCounterValue(ValueConversionType valueConversionType, object value)
        {
            // A conversion other than the two counters, or text that is no number, returns the
            // input unchanged.
            double number;
            if (!IsCounter(valueConversionType) ||
                !double.TryParse(Convert.ToString(value, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                return value;
            }

            // Example: "1234.56" at resolution 0.01 gives 123456 counts, rounded to the nearest
            // count.
            return (uint)Math.Round(number / CounterResolution(valueConversionType));
        }

        public string GetCounterUnit()
        {
            // Unit system 1 selects cubic feet and any other value cubic metres; until it is read,
            // the map default decides.
            return Convert.ToInt32(CachedOrDefault(RegKey.REG_UNITSYSTEM)) == 1 ? "ft³" : "m³";
        }

        /// <summary>
        /// Unit symbols are the same in every language the program offers, so only a missing unit
        /// is turned into an empty text.
        /// </summary>
        public string LocalizeUnit(string guiUnit)
        {
            return guiUnit ?? string.Empty;
        }

        private static bool IsCounter(ValueConversionType valueConversionType)
        {
            // Only the Vm and Vb counter conversions count as counters.
            return valueConversionType == ValueConversionType.Fl500CounterVm || valueConversionType == ValueConversionType.Fl500CounterVb;
        }

        private double CounterValue(ValueConversionType valueConversionType, object counts)
        {
            double resolution = CounterResolution(valueConversionType);
            // Rounding to the resolution's decimals removes binary float noise: 3 × 0.1 is held as
            // 0.30000000000000004 and becomes 0.3.
            return Math.Round(Convert.ToDouble(counts, CultureInfo.InvariantCulture) * resolution, CounterDecimals(resolution));
        }

        private double CounterResolution(ValueConversionType valueConversionType)
        {
            // Vb counters use the base resolution; every other counter uses the measurement
            // resolution.
            return Convert.ToDouble(CachedOrDefault(valueConversionType == ValueConversionType.Fl500CounterVb
                                                        ? RegKey.REG_COUNTER_RESOLUTION_BASE
                                                        : RegKey.REG_COUNTER_RESOLUTION_MEAS));
        }

        private static int CounterDecimals(double resolution)
        {
            // Example: 0.001 gives 3 decimals and 0.01 gives 2; resolutions of 1 and above give
            // none, and 0.5 rounds to 0 decimals.
            return resolution >= 1 ? 0 : (int)Math.Round(-Math.Log10(resolution));
        }

        /// <summary>
        /// The value read from the device, or the map's default while nothing has been read.
        /// </summary>
        private object CachedOrDefault(string regIdent)
        {
            RegisterInfoSet regSet = GetCacheValue(regIdent);
            // A register whose last read failed also falls back to the map default, so counter
            // formatting never uses a value tagged with an error.
            return regSet.Initialized && regSet.TransitionError == TransitionError.None ? regSet.ActualValue : regSet.ValDef;
        }

        #endregion

        #region Device access

        public RegisterInfoSet GetDeviceValue(ICommunicationDriver commDriver, string regIdent)
        {
            RegisterInfoSet regSet = GetCacheValue(regIdent);
            if (regSet != null)
            {
                // The register is read alone, as a one-register block of exactly its own words,
                // and no collection is passed.
                ReadBlock(commDriver, Block(regSet.RegisterNumber, regSet.RegisterSize, new[] { regSet.Identifier }), null);
                // CacheUpdated is raised even when the read failed, with an Error result and the
                // register's identifier.
                RaiseWork(EventActions.CacheUpdated, Result(regSet.TransitionError), new object[] { regSet.Identifier });
            }

            return regSet;
        }

        /// <summary>
        /// Writes a value (text in the current culture, or any object) and, on success, keeps it
        /// in the cache. A value that does not convert or lies outside Min/Max is not sent.
        /// </summary>
        public RegisterInfoSet SetDeviceValue(ICommunicationDriver commDriver, string regIdent, object value)
        {
            RegisterInfoSet regSet = GetCacheValue(regIdent);
            if (regSet == null)
            {
                return null;
            }

            // The range check runs first, so ToWire only converts values that already passed it;
            // either step failing yields null.
            byte[] wire = IsValueInRange(regIdent, value) ? ToWire(regSet, value) : null;
            if (wire == null)
            {
                // The meter is not contacted and the cached value stays as it was; only the error
                // changes.
                regSet.TransitionError = ErrorInvalidValue;
                return regSet;
            }

            // The communication driver splits a long write into frames.
            object result = commDriver.SetValue(regSet.RegisterNumber, wire);
            // A null reply means the communication driver had no code to return, so the
            // transmission-quality error is used instead.
            int error = result == null ? CommError(commDriver) : Convert.ToInt32(result);

            if (error == TransitionError.None)
            {
                // On success the bytes sent are stored as if read back, with the current time and
                // a FIFO entry, so the cache matches the meter without another read.
                StoreWire(regSet, wire, 0, DateTime.Now);
            }
            else
            {
                // On failure the previous cached value stays and only the error is set.
                regSet.TransitionError = error;
            }

            return regSet;
        }

        /// <summary>
        /// Reads the packed blocks into the cache; 0 when all were read, else the first error. A
        /// link failure (codes from 100) ends the download.
        /// </summary>
        public int DownloadRegisterCollection(ICommunicationDriver commDriver, IList<object[]> parareglist)
        {
            return ReadBlocks(commDriver, parareglist, EventActions.ReadRegisterCollection);
        }

        public List<RegisterInfoSet> GetDevicePackedValues(ICommunicationDriver commDriver, object paralist)
        {
            var result = new List<RegisterInfoSet>();
            // paralist must be a block as built by Pack; the result lists the block's registers
            // whether they were read or failed.
            int error = ReadBlock(commDriver, (object[])paralist, result);
            RaiseWork(EventActions.CacheUpdated, Result(error), result.Select(r => (object)r.Identifier).ToArray());
            return result;
        }

        /// <summary>
        /// The three lists below pack registers by parameter flag, by sync flag, or by read-table
        /// membership.
        /// </summary>
        public List<object[]> GetPackedParameterListToDownload()
        {
            return Pack(registers.Where(r => r.IsParameter));
        }

        public IList<object[]> GetPackedReadOnSyncListToDownload()
        {
            return Pack(registers.Where(r => r.IsReadOnSync));
        }

        public List<object[]> GetContinuousAndStandardReadTable()
        {
            return Pack(GetCachedRegisterInfoSetCollection(RegisterGroup.TemporaryAndStandardReadTable));
        }

        /// <summary>
        /// Packs the readable registers into read blocks {int start, int word count, string[] idents}
        /// of at most MaxWordsPerRead words; a block holds only registers at consecutive addresses.
        /// </summary>
        private static List<object[]> Pack(IEnumerable<RegisterInfoSet> regSets)
        {
            var blocks = new List<object[]>();
            List<string> idents = null;
            int start = 0;
            int end = 0;

            // Unreadable registers are dropped, duplicates removed and the rest sorted by address
            // before packing.
            foreach (RegisterInfoSet regSet in regSets.Where(r => r.IsReadable).Distinct().OrderBy(r => r.RegisterNumber))
            {
                // Example: A at 10 (size 2) and B at 12 (size 4) join into {10, 6, [A, B]}. C at
                // 20 starts a new block because 20 ≠ 16. So does a register at 16 of size 120,
                // because 16 + 120 − 10 = 126 > 125.
                if (idents != null && regSet.RegisterNumber == end && end + regSet.RegisterSize - start <= MaxWordsPerRead)
                {
                    idents.Add(regSet.Identifier);
                    end += regSet.RegisterSize;
                    continue;
                }

                // The finished block is closed before the register that could not join starts a
                // new one.
                if (idents != null)
                {
                    blocks.Add(Block(start, end - start, idents.ToArray()));
                }

                idents = new List<string> { regSet.Identifier };
                start = regSet.RegisterNumber;
                end = start + regSet.RegisterSize;
            }

            // The last open block is closed here; with no readable registers the list stays empty.
            if (idents != null)
            {
                blocks.Add(Block(start, end - start, idents.ToArray()));
            }

            return blocks;
        }

        /// <summary>
        /// ReadBlock unboxes this layout by position: int start, int word count, string[]
        /// identifiers.
        /// </summary>
        private static object[] Block(int start, int count, string[] idents)
        {
            return new object[] { start, count, idents };
        }

        private int ReadBlocks(ICommunicationDriver commDriver, IList<object[]> blocks, EventActions eventAction)
        {
            TotalSteps = blocks.Count;
            CurrentStep = 0;
            RaiseWork(eventAction, EventActionResults.Start, new object[] { CurrentStep, TotalSteps });

            int result = TransitionError.None;
            var updated = new List<RegisterInfoSet>();
            // Stop requests made from here on abort the loop before its next block; a block
            // already being read completes first.
            int stops = stopRequests;
            foreach (object[] block in blocks)
            {
                if (stopRequests != stops)
                {
                    result = ErrorAborted;
                    break;
                }

                int error = ReadBlock(commDriver, block, updated);
                // Only the first error is kept, while later blocks still run so the other
                // registers get fresh values.
                if (result == TransitionError.None)
                {
                    result = error;
                }

                CurrentStep++;
                RaiseWork(eventAction, EventActionResults.InProgress, new object[] { CurrentStep, TotalSteps });
                // Codes of 100 and above end the loop. These are the link errors from the
                // communication driver and this driver's own codes, such as ErrorNoData. Modbus
                // exception codes below 100 let the next block run.
                if (error >= 100)
                {
                    break;
                }
            }

            // One CacheUpdated event lists every register touched, failed ones included, before
            // the job's final event with its step counts.
            RaiseWork(EventActions.CacheUpdated, Result(result), updated.Select(r => (object)r.Identifier).ToArray());
            RaiseWork(eventAction, Result(result), new object[] { CurrentStep, TotalSteps });
            return result;
        }

        /// <summary>
        /// Reads one block and stores it in its registers (or their error); returns the error.
        /// </summary>
        private int ReadBlock(ICommunicationDriver commDriver, object[] block, List<RegisterInfoSet> updated)
        {
            int start = (int)block[0];
            int count = (int)block[1];
            var wire = commDriver.GetValue(start, count) as byte[];
            // The reply must hold at least count words of two bytes each; a shorter or missing
            // reply marks every register of the block with the link error.
            int error = wire != null && wire.Length >= count * 2 ? TransitionError.None : CommError(commDriver);
            // All registers of one block share one timestamp.
            DateTime now = DateTime.Now;

            foreach (string ident in (string[])block[2])
            {
                RegisterInfoSet regSet = GetCacheValue(ident);
                if (error == TransitionError.None)
                {
                    // Example: in a block starting at 10, a register at 12 begins at byte offset
                    // (12 − 10) × 2 = 4 of the reply.
                    StoreWire(regSet, wire, (regSet.RegisterNumber - start) * 2, now);
                }
                else
                {
                    // A failed read keeps the previous value and only tags the register with the
                    // error.
                    regSet.TransitionError = error;
                }

                if (updated != null)
                {
                    updated.Add(regSet);
                }
            }

            return error;
        }

        private static int CommError(ICommunicationDriver commDriver)
        {
            // A missing transmission-quality object or a LastError of 0 both lead to ErrorNoData,
            // so a failed read is never reported as success.
            int error = commDriver.TransmissionQuality == null ? 0 : commDriver.TransmissionQuality.LastError;
            return error != 0 ? error : ErrorNoData;
        }

        /// <summary>
        /// Wire bytes → raw buffer (reversed) → value; feeds the register's FIFO.
        /// </summary>
        private static void StoreWire(RegisterInfoSet regSet, byte[] wire, int offset, DateTime time)
        {
            var raw = new byte[regSet.RegisterSize * 2];
            Array.Copy(wire, offset, raw, 0, raw.Length);
            // Reversing the whole register turns big-endian words sent high word first into the
            // value's little-endian bytes. Example: wire 00 01 E2 40 becomes 40 E2 01 00, which is
            // 0x0001E240 read little-endian.
            Array.Reverse(raw);
            regSet.ValRegisterByteRawBuffer = raw;

            // After reversal the register's first words sit at the end of raw, so the value is
            // read from raw.Length minus the type's bytes. Example: a 4-word register holding a
            // 2-word type is read from index 4.
            if (regSet.SpecialDatatypeFl500 == string.Empty)
            {
                // A register longer than its type holds its first value in its first words.
                regSet.ValAct = TypeConversion.ConvertBytesToObject(regSet.DataType, raw, raw.Length - 2 * TypeConversion.ConverToModbusRegCount(regSet.DataType));
            }
            else
            {
                // String registers get no ValAct here, because their value is taken from the raw
                // buffer, so they are marked as read explicitly.
                regSet.Initialized = true;
            }

            regSet.Timestamp = time;
            // A successful store clears any error left by an earlier failed read or write.
            regSet.TransitionError = TransitionError.None;
            if (regSet.ValueFifo != null)
            {
                // The FIFO receives ActualValue at the moment of storing, for reads and for
                // successful writes alike.
                regSet.ValueFifo.Add(time, regSet.ActualValue);
            }
        }

        /// <summary>
        /// Value → raw buffer → wire bytes, or null when the value does not convert to the type.
        /// </summary>
        private static byte[] ToWire(RegisterInfoSet regSet, object value)
        {
            // The buffer spans the whole register and starts zeroed, so words beyond the value's
            // type are sent as zeros.
            var raw = new byte[regSet.RegisterSize * 2];
            string text = Convert.ToString(value, CultureInfo.CurrentCulture);

            if (regSet.SpecialDatatypeFl500 == TypeString16)
            {
                // A throwaway set with raw as its buffer lets RegisterInfoSet's string setter lay
                // out the text in raw while the real register stays untouched until the write
                // succeeds.
                new RegisterInfoSet { SpecialDatatypeFl500 = TypeString16, ValRegisterByteRawBuffer = raw }.ActualValue = text;
            }
            else
            {
                // Text that does not convert to the register's type stops the write here, which
                // SetDeviceValue reports as ErrorInvalidValue.
                if (TypeConversion.ConvertStringToObject(regSet.DataType, text) == null)
                {
                    return null;
                }

                byte[] bytes = TypeConversion.OjectToByteArray(text, regSet.DataType, CultureInfo.CurrentCulture);
                // The type's bytes go to the end of raw, which after the reversal below become the
                // register's first words on the wire. Example: a 2-word value in a 4-word register
                // fills raw[4..7] and goes out as wire bytes 0 to 3. This matches the offset
                // StoreWire reads from.
                Array.Copy(bytes, 0, raw, raw.Length - bytes.Length, bytes.Length);
            }

            // Reversing back gives big-endian words, high word first, as SetValue expects.
            Array.Reverse(raw);
            return raw;
        }

        #endregion

        #region Commands

        public ExecutionStatus Execute(ICommunicationDriver commDriver, DeviceCommand command, params object[] paralist)
        {
            // The status echoes the command and its parameters back to the caller.
            var status = new ExecutionStatus { InputCommand = command, InputCommandData = paralist };
            // Missing parameters become null, which each case below turns into ErrorBadParameter
            // or ErrorUnknownRegister.
            object first = paralist != null && paralist.Length > 0 ? paralist[0] : null;
            object second = paralist != null && paralist.Length > 1 ? paralist[1] : null;

            switch (command)
            {
                case DeviceCommand.AppDownloadSelectedRegisterCollection:
                    // Unknown identifiers in the list are skipped by
                    // GetCachedRegisterInfoSetCollection before packing.
                    var idents = first as IList<string>;
                    status.ReturnedError = idents == null
                                               ? ErrorBadParameter
                                               : DownloadRegisterCollection(commDriver, Pack(GetCachedRegisterInfoSetCollection(idents)));
                    break;

                case DeviceCommand.AppDownloadFixRegisterCollection:
                    // The group must arrive as a boxed RegisterGroup; any other type is a bad
                    // parameter.
                    status.ReturnedError = first is RegisterGroup
                                               ? DownloadRegisterCollection(commDriver, Pack(GetCachedRegisterInfoSetCollection((RegisterGroup)first)))
                                               : ErrorBadParameter;
                    break;

                case DeviceCommand.AppReadSingleRegister:
                    // A null or unknown identifier gives ErrorUnknownRegister with null as the
                    // returned data.
                    SetRegisterResult(status, GetDeviceValue(commDriver, first as string));
                    break;

                case DeviceCommand.AppWriteSingleRegister:
                    SetRegisterResult(status, SetDeviceValue(commDriver, first as string, second));
                    break;

                case DeviceCommand.AppWriteValueList:
                    // Each item is {identifier, value}, written one after another by
                    // WriteValueList.
                    var valueList = first as IList<object[]>;
                    status.ReturnedError = valueList == null ? ErrorBadParameter : WriteValueList(commDriver, valueList);
                    break;

                case DeviceCommand.AppRegisterSetBit:
                case DeviceCommand.AppRegisterClearBit:
                case DeviceCommand.AppRegisterGetBit:
                    ExecuteBitCommand(commDriver, command, first as string, second, status);
                    break;

                case DeviceCommand.AppGetAllArchivOverView:
                    // The overview is built from the cache right after these two registers were
                    // read, and is null when the read failed.
                    status.ReturnedError = ReadRegisters(commDriver, new[] { RegKey.REG_LOG_STATUS, RegKey.REG_LOG_WRNLEVEL }, false);
                    status.ReturnedData = new object[] { status.ReturnedError == TransitionError.None ? new ArchiveOverview(this) : null };
                    break;

                case DeviceCommand.AppGetArchivInfo:
                    int infoError = ErrorBadParameter;
                    // ReadArchiveInfo only runs for an ArchiveType, so infoError keeps
                    // ErrorBadParameter for any other parameter.
                    status.ReturnedData = new object[] { first is ArchiveType ? ReadArchiveInfo(commDriver, (ArchiveType)first, out infoError) : null };
                    status.ReturnedError = first is ArchiveType ? infoError : ErrorBadParameter;
                    break;

                case DeviceCommand.AppDownloadArchiv:
                case DeviceCommand.AppDownloadTranslatedArchiv:
                    int archiveError = ErrorBadParameter;
                    // The two download commands differ only in whether the rows are translated.
                    status.ReturnedData = new object[]
                                              {
                                                  first is ArchiveType
                                                      ? DownloadArchive(commDriver, (ArchiveType)first, command == DeviceCommand.AppDownloadTranslatedArchiv, out archiveError)
                                                      : null
                                              };
                    // archiveError stays ErrorBadParameter unless DownloadArchive ran and set it.
                    status.ReturnedError = archiveError;
                    break;

                case DeviceCommand.AppReadUltraSonicSignal:
                    int signalNumber;
                    int signalError = ErrorBadParameter;
                    // The signal number may arrive as an integer or as numeric text, parsed with
                    // the invariant culture.
                    if (int.TryParse(Convert.ToString(first, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out signalNumber))
                    {
                        signalError = ReadPathSignal(commDriver, signalNumber);
                    }

                    // PathSignal is built from the cache only after the signal registers were read
                    // without error.
                    status.ReturnedData = new object[] { signalError == TransitionError.None ? new PathSignal(this) : null };
                    status.ReturnedError = signalError;
                    break;

                default:
                    // Every command not handled above is looked up among the map's command steps.
                    status.ReturnedError = ExecuteMapCommand(commDriver, command);
                    break;
            }

            // Every command raises ExecuteDeviceCommand on OnWork; failures also raise OnError
            // with the command and its code.
            RaiseWork(EventActions.ExecuteDeviceCommand, Result(status.ReturnedError), new object[] { command });
            if (status.ReturnedError != TransitionError.None)
            {
                Raise(OnError, EventActions.ExecuteDeviceCommand, EventActionResults.Error, new object[] { command, status.ReturnedError });
            }

            return status;
        }

        private static void SetRegisterResult(ExecutionStatus status, RegisterInfoSet regSet)
        {
            // A null set means the identifier is unknown; otherwise the register's own last error
            // becomes the result.
            status.ReturnedError = regSet == null ? ErrorUnknownRegister : regSet.TransitionError;
            status.ReturnedData = new object[] { regSet };
        }

        /// <summary>
        /// Writes the command registers the map lists for the command, in file order.
        /// </summary>
        private int ExecuteMapCommand(ICommunicationDriver commDriver, DeviceCommand command)
        {
            // Steps keep map file order, which the meter may need, for example when an unlock
            // write has to come before a command write.
            var steps = commands.Where(c => c.Item1 == command).ToList();
            if (steps.Count == 0)
            {
                return ErrorCommandNotSupported;
            }

            foreach (var step in steps)
            {
                // Each step's value text goes through the full SetDeviceValue path, including the
                // range check and current-culture conversion.
                int error = SetDeviceValue(commDriver, step.Item2, step.Item3).TransitionError;
                if (error != TransitionError.None)
                {
                    // The first failing step ends the command, and later steps are not written.
                    return error;
                }
            }

            return TransitionError.None;
        }

        private int WriteValueList(ICommunicationDriver commDriver, IList<object[]> valueList)
        {
            TotalSteps = valueList.Count;
            CurrentStep = 0;
            RaiseWork(EventActions.WriteRegisterCollection, EventActionResults.Start, new object[] { CurrentStep, TotalSteps });

            int result = TransitionError.None;
            // Like ReadBlocks, the job aborts only on stop requests made after it began.
            int stops = stopRequests;
            foreach (object[] item in valueList)
            {
                if (stopRequests != stops)
                {
                    result = ErrorAborted;
                    break;
                }

                // A null item or one with fewer than two elements is skipped as an unknown
                // register; the identifier is turned into text with the invariant culture.
                RegisterInfoSet regSet = item == null || item.Length < 2 ? null : SetDeviceValue(commDriver, Convert.ToString(item[0], CultureInfo.InvariantCulture), item[1]);
                int error = regSet == null ? ErrorUnknownRegister : regSet.TransitionError;
                if (result == TransitionError.None)
                {
                    // Writing goes on after a failure, and only the first error is returned, even
                    // for link errors.
                    result = error;
                }

                CurrentStep++;
                RaiseWork(EventActions.WriteRegisterCollection, EventActionResults.InProgress, new object[] { CurrentStep, TotalSteps });
            }

            RaiseWork(EventActions.WriteRegisterCollection, Result(result), new object[] { CurrentStep, TotalSteps });
            return result;
        }

        /// <summary>
        /// Reads the register from the device, then sets or clears the bit and writes the register
        /// back, or returns the bit (ReturnedData[0], bool).
        /// </summary>
        private void ExecuteBitCommand(ICommunicationDriver commDriver, DeviceCommand command, string regIdent, object bitPosition, ExecutionStatus status)
        {
            int bit;
            // The bit position may be an integer or numeric text; anything else is a bad parameter
            // and the meter is not contacted.
            if (!int.TryParse(Convert.ToString(bitPosition, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out bit))
            {
                status.ReturnedError = ErrorBadParameter;
                return;
            }

            // The register is read from the meter first, so a set or clear keeps the meter's
            // current state of all other bits.
            RegisterInfoSet regSet = GetDeviceValue(commDriver, regIdent);
            if (regSet == null || regSet.TransitionError != TransitionError.None)
            {
                // A read failure or an unknown register is reported without any write.
                SetRegisterResult(status, regSet);
                return;
            }

            object value = regSet.ActualValue;
            if (command == DeviceCommand.AppRegisterGetBit)
            {
                // GetBit returns only the bit and writes nothing.
                status.ReturnedData = new object[] { TypeConversion.GetBit(value, bit) };
                return;
            }

            if (command == DeviceCommand.AppRegisterSetBit)
            {
                TypeConversion.SetBit(ref value, bit);
            }
            else
            {
                TypeConversion.ClearBit(ref value, bit);
            }

            // The changed value goes through SetDeviceValue and is checked against Min and Max
            // again before sending.
            SetRegisterResult(status, SetDeviceValue(commDriver, regIdent, value));
        }

        /// <summary>
        /// Reads the named registers without progress events; 0 or the first error.
        /// </summary>
        private int ReadRegisters(ICommunicationDriver commDriver, IEnumerable<string> idents, bool onlyMissing)
        {
            // Identifiers missing from the map are dropped without an error.
            IEnumerable<RegisterInfoSet> regSets = idents.Select(GetCacheValue).Where(r => r != null);
            if (onlyMissing)
            {
                // With onlyMissing, registers already read without error are left out, so
                // identification registers are read once and then come from the cache.
                regSets = regSets.Where(r => !r.Initialized || r.TransitionError != TransitionError.None);
            }

            int result = TransitionError.None;
            // All blocks are read with no stop check and no events, and the first error is kept.
            foreach (object[] block in Pack(regSets))
            {
                int error = ReadBlock(commDriver, block, null);
                if (result == TransitionError.None)
                {
                    result = error;
                }
            }

            return result;
        }

        /// <summary>
        /// Selects the signal, waits for REG_SIGNAL_DATAREADY = 1 and reads the signal registers.
        /// </summary>
        private int ReadPathSignal(ICommunicationDriver commDriver, int signalNumber)
        {
            // Stop requests are counted from the channel selection on, so a stop during polling
            // ends the wait.
            int stops = stopRequests;
            // A failed channel write sets an error, which skips the polling loop entirely.
            int error = SetDeviceValue(commDriver, RegKey.REG_SIGNAL_GETCHANNEL, signalNumber).TransitionError;

            // The loop runs while there is no error and leaves either by the break on ready or by
            // an error set below.
            for (int poll = 0; error == TransitionError.None; poll++)
            {
                // DATAREADY is read fresh from the meter on every poll; a read error ends the loop
                // at once.
                RegisterInfoSet ready = GetDeviceValue(commDriver, RegKey.REG_SIGNAL_DATAREADY);
                error = ready.TransitionError;
                if (error == TransitionError.None && Convert.ToInt32(ready.ActualValue) == 1)
                {
                    break;
                }

                // The stop check comes before the timeout check, so a stop wins even on the last
                // poll.
                if (stopRequests != stops)
                {
                    error = ErrorAborted;
                }
                else if (poll >= SignalReadyPolls)
                {
                    // Poll 50 is reached after 50 sleeps of 100 ms, and then the signal counts as
                    // not delivered.
                    error = ErrorNoData;
                }
                else
                {
                    Thread.Sleep(SignalReadyPollIntervalMs);
                }
            }

            if (error != TransitionError.None)
            {
                // The error event carries no parameters, and the signal registers are not read.
                RaiseWork(EventActions.ReadSignal, EventActionResults.Error, null);
                return error;
            }

            // Signal registers are packed into blocks and read with ReadSignal progress events.
            return ReadBlocks(commDriver, Pack(SignalRegisters.Select(GetCacheValue).Where(r => r != null)), EventActions.ReadSignal);
        }

        #endregion

        #region Archives

        public void StopArchiveDownload()
        {
            // Only a running DownloadArchive sees this; the next download clears it again.
            stopArchiveDownload = true;
        }

        /// <summary>
        /// Same numbering as ArchiveInfo: 1 event, 2 parameter, 3 metrology, 4 measurement period,
        /// 5 daily, 6 monthly.
        /// </summary>
        private static int LogIndex(ArchiveType archiveType)
        {
            // The event logbook and any type not listed map to index 1.
            switch (archiveType)
            {
                case ArchiveType.ParameterLogbook:
                    return 2;
                case ArchiveType.MetrologyLogbook:
                    return 3;
                case ArchiveType.MeasurementPeriodArchive:
                    return 4;
                case ArchiveType.DailyArchive:
                    return 5;
                case ArchiveType.MonthlyArchive:
                    return 6;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Reads the log's status registers (and the identification registers ArchiveInfo records,
        /// if not read yet) and builds the ArchiveInfo; null on a failed read.
        /// </summary>
        private ArchiveInfo ReadArchiveInfo(ICommunicationDriver commDriver, ArchiveType archiveType, out int error)
        {
            // Register names are built from the index, e.g. a daily archive uses REG_LOG5_STATUS,
            // REG_LOG5_ENTRY_CNT and so on.
            string log = "REG_LOG" + LogIndex(archiveType);
            error = ReadRegisters(commDriver,
                                  new[] { "_STATUS", "_ENTRY_CNT", "_ENTRY_MAX", "_ENTRY_SIZE", "_ENTRY_TYPE", "_ENTRY_POS", "_ENTRY_ID" }.Select(s => log + s),
                                  false);
            if (error == TransitionError.None)
            {
                // Identification and counter-resolution registers are read only if not yet read,
                // and only after the log registers succeeded.
                error = ReadRegisters(commDriver,
                                      new[]
                                          {
                                              RegKey.REG_FIRMWARE_VERSION, RegKey.REG_DEVICE_SERIAL, RegKey.REG_DEVICE_TAG, RegKey.REG_DEVICE_ID,
                                              RegKey.REG_COUNTER_RESOLUTION_MEAS, RegKey.REG_COUNTER_RESOLUTION_BASE
                                          },
                                      true);
            }

            // ArchiveInfo reads its values from the cache that the two reads above filled.
            return error == TransitionError.None ? new ArchiveInfo(this, archiveType) : null;
        }

        /// <summary>
        /// Reads the archive's entries oldest first, in blocks of whole entries. The archive is
        /// returned also when the download stopped early; error then tells why.
        /// </summary>
        private Archive DownloadArchive(ICommunicationDriver commDriver, ArchiveType archiveType, bool translate, out int error)
        {
            // Clearing the flag here means a StopArchiveDownload call made before this point has
            // no effect.
            stopArchiveDownload = false;
            int stops = stopRequests;
            ArchiveInfo info = ReadArchiveInfo(commDriver, archiveType, out error);
            if (info == null)
            {
                RaiseWork(EventActions.ReadArchiv, EventActionResults.Error, null);
                return null;
            }

            ArchiveLayout layout;
            // The map must have a layout for this log, and the entry size the meter reports must
            // equal the layout's EntrySize, or no rows are read.
            if (!archiveLayouts.TryGetValue(LogIndex(archiveType), out layout) || layout.EntrySize != info.EntryByteSize)
            {
                error = ErrorNoData;
                RaiseWork(EventActions.ReadArchiv, EventActionResults.Error, null);
                return null;
            }

            DataTable table = CreateArchiveTable(layout, translate);
            int words = layout.EntrySize / 2;
            int max = info.EntryMaximal;
            // The count is capped at the ring size, so a meter reporting more entries than slots
            // yields one full ring.
            int count = Math.Min(info.EntryCount, info.EntryMaximal);
            // A full ring starts at the write pointer, where the oldest entry sits; otherwise
            // reading starts at slot 0. Example: max 100, count 100, pointer 237 gives slot 37.
            // With max 0 the count is at most 0, so the loop never runs.
            int first = count < max || max == 0 ? 0 : info.EntryCurrentPointer % max;
            int done = 0;

            TotalSteps = count;
            CurrentStep = 0;
            RaiseWork(EventActions.ReadArchiv, EventActionResults.Start, new object[] { 0, count });

            while (done < count)
            {
                if (stopArchiveDownload || stopRequests != stops)
                {
                    error = ErrorAborted;
                    break;
                }

                // Slots wrap around the ring, so reading continues at slot 0 after the last slot.
                int slot = (first + done) % max;
                // Each read is limited by whole entries per Modbus read, by the entries left, and
                // by the slots before the ring wraps. Example: with 8-word entries at most 15 fit;
                // at slot 97 of 100 only 3 are taken, and the next read starts at slot 0.
                int entries = Math.Min(Math.Min(MaxWordsPerRead / words, count - done), max - slot);
                // Entry slot s begins at StartAddress + s × words.
                var wire = commDriver.GetValue(info.StartAddress + slot * words, entries * words) as byte[];
                // A missing or short reply ends the download with the link error while keeping the
                // rows already read.
                if (wire == null || wire.Length < entries * words * 2)
                {
                    error = CommError(commDriver);
                    break;
                }

                for (int entry = 0; entry < entries; entry++)
                {
                    // Entries lie back to back in the reply, each EntrySize bytes long.
                    table.Rows.Add(ConvertEntry(layout, wire, entry * layout.EntrySize, translate));
                }

                done += entries;
                CurrentStep = done;
                RaiseWork(EventActions.ReadArchiv, EventActionResults.InProgress, new object[] { done, count });
            }

            RaiseWork(EventActions.ReadArchiv, Result(error), new object[] { done, count });
            // Rows read before an abort or error are returned together with the info, and error
            // tells why the download ended.
            return new Archive { EntriesTable = table, Information = info };
        }

        /// <summary>
        /// One column per map column, named by its ArchiveColumnKeys text and captioned from
        /// G4DriverStrings. Translated: colDATE_TIME is a DateTime, colENTRY_TYPE the entry text,
        /// counters the volume.
        /// </summary>
        private static DataTable CreateArchiveTable(ArchiveLayout layout, bool translate)
        {
            var table = new DataTable();
            foreach (ArchiveColumn column in layout.Columns)
            {
                Type columnType = column.DataType;
                // Only translated tables change column types, matching the values ConvertEntry
                // produces; otherwise each column keeps its raw map type.
                if (translate && column.Key == ArchiveColumnKeys.DateTime)
                {
                    columnType = typeof(DateTime);
                }
                else if (translate && column.Key == ArchiveColumnKeys.Entrytype)
                {
                    columnType = typeof(string);
                }
                else if (translate && IsCounter(column.ValueConversion))
                {
                    columnType = typeof(double);
                }

                // The column is named by its key and captioned with the localized text, or with
                // the key itself when no text exists.
                table.Columns.Add(column.Key, columnType).Caption = Text(column.Key);
            }

            return table;
        }

        private object[] ConvertEntry(ArchiveLayout layout, byte[] wire, int entryOffset, bool translate)
        {
            var row = new object[layout.Columns.Count];
            for (int i = 0; i < layout.Columns.Count; i++)
            {
                ArchiveColumn column = layout.Columns[i];
                // Each column is read on its own: its bytes are taken at the entry offset plus the
                // column offset and reversed like a register.
                var raw = new byte[2 * TypeConversion.ConverToModbusRegCount(column.DataType)];
                Array.Copy(wire, entryOffset + column.Offset, raw, 0, raw.Length);
                Array.Reverse(raw);
                object value = TypeConversion.ConvertBytesToObject(column.DataType, raw, 0);

                if (translate && column.Key == ArchiveColumnKeys.DateTime)
                {
                    // The raw value counts seconds from 1970-01-01.
                    value = new DateTime(1970, 1, 1).AddSeconds(Convert.ToDouble(value));
                }
                else if (translate && column.Key == ArchiveColumnKeys.Entrytype)
                {
                    string key;
                    // Codes missing from the map's Entry list show the text for UnknownEntry.
                    value = Text(entryKeys.TryGetValue(Convert.ToInt32(value), out key) ? key : ArchiveEntryKey.UnknownEntry);
                }
                else if (translate && IsCounter(column.ValueConversion))
                {
                    // Counts become a volume with the resolution held in the cache at conversion
                    // time.
                    value = CounterValue(column.ValueConversion, value);
                }

                row[i] = value;
            }

            return row;
        }

        private static string Text(string key)
        {
            // A key with no resource text in G4DriverStrings.Culture is shown as the key itself.
            return G4DriverStrings.ResourceManager.GetString(key, G4DriverStrings.Culture) ?? key;
        }

        #endregion

        #region Driver lifecycle

        public bool SetDeviceInformation(params object[] param)
        {
            // Device information is not taken; the call stores nothing and always reports false.
            return false;
        }

        public bool Start(params object[] param)
        {
            // Clearing the flag leaves the stop counter alone, so a job aborted earlier stays
            // aborted and new jobs run normally.
            StoppAllProcesses = false;
            Raise(OnStartDriver, EventActions.StartDriver, EventActionResults.On, null);
            return true;
        }

        public bool ShutDown(params object[] param)
        {
            // Setting the flag raises the stop counter, which aborts every long job running on
            // this instance.
            StoppAllProcesses = true;
            Raise(OnShutDownDriver, EventActions.ShutDownDriver, EventActionResults.Off, null);
            return true;
        }

        /// <summary>
        /// Holds nothing to release: the driver repository hands this driver to every meter, so
        /// the loaded map and the other meters' subscribers stay. The disposing meter has stopped
        /// its jobs (Disconnect) and drops its own subscription.
        /// </summary>
        public void Dispose()
        {
        }

        private static EventActionResults Result(int error)
        {
            // 0 maps to Done and any other code to Error.
            return error == TransitionError.None ? EventActionResults.Done : EventActionResults.Error;
        }

        private void RaiseWork(EventActions eventAction, EventActionResults eventActionResult, object[] parameters)
        {
            Raise(OnWork, eventAction, eventActionResult, parameters);
        }

        private void Raise(EventHandler<OnDriverEventArgs> handler, EventActions eventAction, EventActionResults eventActionResult, object[] parameters)
        {
            // With no subscribers nothing is raised; the handler is passed in as a parameter, so
            // the check and the call use the same delegate.
            if (handler != null)
            {
                handler(this, new OnDriverEventArgs(Name, Version, Type, eventAction, eventActionResult, parameters));
            }
        }

        #endregion

        /// <summary>
        /// Index matches LogIndex (1 to 6); EntrySize is in bytes and even, as ParseArchive
        /// enforces.
        /// </summary>
        private class ArchiveLayout
        {
            public int Index;
            public int EntrySize;
            public readonly List<ArchiveColumn> Columns = new List<ArchiveColumn>();
        }

        /// <summary>
        /// Offset is a byte offset within one entry; ParseArchive ensures the column's type ends
        /// inside the entry.
        /// </summary>
        private class ArchiveColumn
        {
            public string Key;
            public Type DataType;
            public int Offset;
            public ValueConversionType ValueConversion;
        }
    }
}
