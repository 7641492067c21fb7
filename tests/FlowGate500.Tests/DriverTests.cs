/*
 * Tests G4Driver and the driver repository against the shipped register map, without a device.
 * MemoryLink stands in for the communication driver: its GetValue and SetValue read and write a
 * byte array holding big-endian 16-bit words, indexed by register number. Each test builds its own
 * link and driver, so the only things they share are the map file and the temporary folders. The
 * tests cover loading several maps, round-tripping typed values through registers, byte
 * conversion, packing registers into read blocks, reading an ultrasonic path signal, and reading
 * an archive ring in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Driver.Device.G4;
using Norvatec.FlowGate500.Driver.Service;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Xunit;

namespace FlowGate500.Tests
{
    public class DriverTests
    {
        /// <summary>
        /// The map copied next to the test binaries; LoadDriver falls back to it when no file is
        /// given.
        /// </summary>
        private static readonly string MapFile = Path.Combine(AppContext.BaseDirectory, "RegisterMap_V10000.xml");

        /// <summary>
        /// A link whose registers are a plain memory of big-endian words.
        /// </summary>
        private class MemoryLink : ICommunicationDriver
        {
            /// <summary>
            /// One word per 16-bit register number, so register n sits at bytes 2n and 2n+1.
            /// </summary>
            public readonly byte[] Memory = new byte[2 * 65536];
            /// <summary>
            /// The empty accessors drop subscribers, so these events never reach anyone.
            /// </summary>
            public event EventHandler<OnDriverEventArgs> OnError { add { } remove { } }
            public event EventHandler<OnDriverEventArgs> OnShutDownDriver { add { } remove { } }
            public event EventHandler<OnDriverEventArgs> OnStartDriver { add { } remove { } }
            public event EventHandler<OnDriverEventArgs> OnWork { add { } remove { } }
            public string Name { get { return "Memory"; } }
            public DriverType Type { get { return DriverType.Communication; } }
            public Version Version { get { return new Version(1, 0); } }
            public ErrorCounter ErrorCounter { get; set; }
            public bool IsOpen { get { return true; } }
            public object[] Settings { get; set; }
            public TransmissionQuality TransmissionQuality { get; } = new TransmissionQuality();
            public bool CloseConnection() { return true; }
            public object[] GetStatus() { return null; }
            public bool OpenConnection() { return true; }
            public bool SetDeviceInformation(params object[] param) { return true; }
            public bool ShutDown(params object[] param) { return true; }
            public bool Start(params object[] param) { return true; }

            public object GetValue(params object[] par)
            {
                // par[0] is the start register and par[1] the word count; Skip and Take return a
                // shorter array instead of throwing past the end.
                return Memory.Skip(2 * (int)par[0]).Take(2 * (int)par[1]).ToArray();
            }

            public object SetValue(params object[] par)
            {
                // par[1] holds the bytes already in wire order; they are copied from register
                // par[0] on and 0 is returned as success.
                var data = (byte[])par[1];
                Array.Copy(data, 0, Memory, 2 * (int)par[0], data.Length);
                return 0;
            }

            public void Put(int address, params int[] words)
            {
                // Stores each int as one word, high byte first, keeping only its low 16 bits; for
                // example, 0xFCFF becomes bytes FC, FF.
                for (int i = 0; i < words.Length; i++)
                {
                    Memory[2 * (address + i)] = (byte)(words[i] >> 8);
                    Memory[2 * (address + i) + 1] = (byte)words[i];
                }
            }
        }

        private static G4Driver LoadDriver(string file = null)
        {
            var driver = new G4Driver();
            // Asserting here makes a map that fails to load fail the test at this point, not later
            // on a null lookup.
            Assert.True(driver.LoadDrvFile(file ?? MapFile));
            return driver;
        }

        [Fact]
        public void Repository_LoadsTheMapsAndFindsTheDriverByNameAndLatestVersion()
        {
            string folder = Directory.CreateTempSubdirectory("fg500-maps").FullName;
            // The folder gets a plain copy, a copy whose version is raised to 1.2.0, and a file
            // cut off in the middle of its XML.
            File.Copy(MapFile, Path.Combine(folder, "RegisterMap_V10000.xml"));
            File.WriteAllText(Path.Combine(folder, "RegisterMap_V10200.xml"), File.ReadAllText(MapFile).Replace("Version=\"1.0.0\"", "Version=\"1.2.0\""));
            File.WriteAllText(Path.Combine(folder, "RegisterMap_V99999.xml"), "<RegisterMap><Register Id=\"X\"");

            var repository = new DeviceDriverRepository(new G4DriverLoader(folder, "RegisterMap_V*.xml"));

            // Three files and two drivers: the test expects the unparsable map to add none.
            Assert.Equal(2, repository.DriverCollection.Count);
            Assert.Equal("G4Driver", repository.GetFirstByName("G4Driver").Name);
            IDeviceDriver latest = repository.GetLatestVersion("G4Driver");
            // Of versions 1.0.0 and 1.2.0, the latest is taken.
            Assert.Equal(new Version(1, 2, 0), latest.Version);
            // Every register name the program uses is in the map, with the values the connect checks.
            foreach (FieldInfo key in typeof(RegKey).GetFields())
            {
                // RegKey's public fields are static strings, read with GetValue(null); each must
                // name a register in the map.
                Assert.NotNull(latest.GetCacheValue((string)key.GetValue(null)));
            }

            Assert.Equal((ushort)257, latest.GetCacheValue(RegKey.REG_DEVICE_ID).ValDef);
            Assert.Equal((ushort)10000, latest.GetCacheValue(RegKey.REG_INTERFACE_VERSION).ValDef);
        }

        [Fact]
        public void Values_OfEachType_SurviveTheWayToRegistersAndBack()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory("fg500-map").FullName, "types.xml");
            // Addresses leave room for each type's width: U32 takes 13 and 14, S32 15 and 16, F32
            // 17 and 18, and S three words from 19, so six characters.
            File.WriteAllText(file, "<RegisterMap Name=\"G4Driver\" Version=\"1.0.0\" InterfaceVersion=\"1\">"
                + "<Register Id=\"C\" Address=\"10\" Type=\"CHAR\" Access=\"ReadGuest, WriteGuest\" Default=\"65\"/>"
                + "<Register Id=\"U16\" Address=\"11\" Type=\"UINT16\" Access=\"ReadGuest, WriteGuest\"/>"
                + "<Register Id=\"S16\" Address=\"12\" Type=\"SINT16\" Access=\"ReadGuest, WriteGuest\"/>"
                + "<Register Id=\"U32\" Address=\"13\" Type=\"UINT32\" Access=\"ReadGuest, WriteGuest\"/>"
                + "<Register Id=\"S32\" Address=\"15\" Type=\"SINT32\" Access=\"ReadGuest, WriteGuest\"/>"
                + "<Register Id=\"F32\" Address=\"17\" Type=\"FLOAT32\" Access=\"ReadGuest, WriteGuest\"/>"
                + "<Register Id=\"S\" Address=\"19\" Size=\"3\" Type=\"STRING16\" Access=\"ReadGuest, WriteGuest\"/>"
                + "</RegisterMap>");
            var values = new Dictionary<string, object>
                             {
                                 { "C", 'A' }, { "U16", (ushort)54321 }, { "S16", (short)-1234 }, { "U32", 0x12345678u },
                                 { "S32", -100000 }, { "F32", 7.25f }, { "S", "Line 7" }
                             };
            var link = new MemoryLink();
            G4Driver writer = LoadDriver(file);
            foreach (var value in values)
            {
                // A char is written as its int code; it is read back as the char 'A' and compared
                // as such.
                object written = value.Value is char ? (int)(char)value.Value : value.Value;
                Assert.Equal(0, writer.SetDeviceValue(link, value.Key, written).TransitionError);
            }

            // Wire order: big-endian words, high word first; text from the first high byte on.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, link.Memory.Skip(26).Take(4));
            Assert.Equal(new byte[] { (byte)'L', (byte)'i', (byte)'n', (byte)'e', (byte)' ', (byte)'7' }, link.Memory.Skip(38).Take(6));

            // A second driver reads, so the values come from the link's memory and not from what
            // the writer cached.
            G4Driver reader = LoadDriver(file);
            foreach (var value in values)
            {
                RegisterInfoSet read = reader.GetDeviceValue(link, value.Key);
                Assert.Equal(0, read.TransitionError);
                Assert.Equal(value.Value, read.ActualValue);
            }

            // A value the type cannot hold is not sent.
            Assert.Equal(G4Driver.ErrorInvalidValue, writer.SetDeviceValue(link, "U16", "70000").TransitionError);
            // "too long" has eight characters, more than the six the three words hold.
            Assert.Equal(G4Driver.ErrorInvalidValue, writer.SetDeviceValue(link, "S", "too long").TransitionError);
        }

        [Fact]
        public void TypeConversion_ReadsTheWholeValueWhereItStarts()
        {
            // Eight 0xFF bytes are the long -1.
            Assert.Equal(-1L, TypeConversion.ConvertBytesToObject(typeof(long), Enumerable.Repeat((byte)0xFF, 8).ToArray(), 0));
            // Most significant byte first, in a buffer longer than the value.
            object value = (short)0;
            // Only the first two bytes from offset 0 are taken; 0xAA and 0xBB are ignored.
            TypeConversion.BytesToObject(ref value, new byte[] { 0x12, 0x34, 0xAA, 0xBB }, 0);
            Assert.Equal((short)0x1234, value);
        }

        [Fact]
        public void Packing_BlocksHoldAtMost125WordsOfConsecutiveRegisters()
        {
            G4Driver driver = LoadDriver();
            IList<RegisterInfoSet> all = driver.GetCachedRegisterInfoSetCollection(RegisterGroup.AllRegisters);
            // The cached collection already comes sorted by register number.
            Assert.Equal(all.OrderBy(r => r.RegisterNumber), all);

            // Every identifier is queued for standard reading, so the blocks cover the whole map.
            driver.AddStandardReadRegisterCollection(all.Select(r => r.Identifier).ToList());
            var seen = new List<string>();
            foreach (object[] block in driver.GetContinuousAndStandardReadTable()
                                             .Concat(driver.GetPackedParameterListToDownload())
                                             .Concat(driver.GetPackedReadOnSyncListToDownload()))
            {
                // A block is {start register, word count, identifiers}.
                int address = (int)block[0];
                Assert.InRange((int)block[1], 1, 125);
                foreach (string ident in (string[])block[2])
                {
                    RegisterInfoSet regSet = driver.GetCacheValue(ident);
                    Assert.Equal(address, regSet.RegisterNumber);
                    // Registers in a block are consecutive: each one starts where the one before
                    // it ends.
                    address += regSet.RegisterSize;
                    seen.Add(ident);
                }

                // The word count must equal the sum of the sizes, with no gaps or overlap.
                Assert.Equal((int)block[0] + (int)block[1], address);
            }

            // The full table holds each readable register once, and no unreadable one.
            Assert.Equal(all.Where(r => r.IsReadable).Select(r => r.Identifier), seen.Take(all.Count(r => r.IsReadable)));
        }

        [Fact]
        public void PathSignal_SamplesComeInWireOrder()
        {
            var link = new MemoryLink();
            G4Driver driver = LoadDriver();
            // Maps an identifier to its register number in the loaded map.
            Func<string, int> at = ident => driver.GetCacheValue(ident).RegisterNumber;
            // The ready flag is set to 1 and the window to 4 samples, matching the four words
            // below.
            link.Put(at(RegKey.REG_SIGNAL_DATAREADY), 1);
            link.Put(at(RegKey.REG_SIGNAL_WINSIZE), 4);
            // Each sample word comes low byte first.
            link.Put(at(RegKey.REG_SIGNAL_DATA1), 0x0100, 0x0200, 0x0300, 0xFCFF);

            // "2" is the channel requested; the asserts check that it is written to
            // REG_SIGNAL_GETCHANNEL.
            ExecutionStatus status = driver.Execute(link, DeviceCommand.AppReadUltraSonicSignal, "2");

            Assert.Equal(0, status.ReturnedError);
            // The channel appears as the word 0x0002, so its bytes are 0 and 2.
            Assert.Equal(new[] { 0, 2 }, link.Memory.Skip(2 * at(RegKey.REG_SIGNAL_GETCHANNEL)).Take(2).Select(b => (int)b));
            var signal = (PathSignal)status.ReturnedData[0];
            // Read low byte first, 0x0100 gives 1, and 0xFCFF gives 0xFFFC, which is -4 as a
            // signed 16-bit value.
            Assert.Equal(new[] { 1, 2, 3, -4 }, signal.SignalData.Rows.Cast<DataRow>().Select(r => (int)r["AMPLITUDE"]));
        }

        [Fact]
        public void Archive_FullRingIsReadOldestFirstAndTranslated()
        {
            var link = new MemoryLink();
            G4Driver driver = LoadDriver();
            Func<string, int> at = ident => driver.GetCacheValue(ident).RegisterNumber;
            // Event logbook with two slots, both used, next write at slot 1: slot 1 is the oldest.
            link.Put(at("REG_LOG1_ENTRY_CNT"), 2, 2, 16, 1, 1);
            // Slot at register 0: id 2 as the 32-bit value 0,2, time 200 s as 0,200, then entry
            // type 1.
            link.Put(0, 0, 2, 0, 200, 1, 0, 0, 0);
            // Slot at register 8: id 1 and time 100 s, so it is the older entry and has to come
            // first.
            link.Put(8, 0, 1, 0, 100, 1, 0, 0, 0);

            ExecutionStatus status = driver.Execute(link, DeviceCommand.AppDownloadTranslatedArchiv, ArchiveType.EventLogbook, 10);

            Assert.Equal(0, status.ReturnedError);
            DataTable entries = ((Archive)status.ReturnedData[0]).EntriesTable;
            Assert.Equal(new uint[] { 1, 2 }, entries.Rows.Cast<DataRow>().Select(r => (uint)r[ArchiveColumnKeys.Identry]));
            // 100 seconds after the Unix epoch is 00:01:40 on 1 January 1970.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 1, 40), entries.Rows[0][ArchiveColumnKeys.DateTime]);
            // Entry type 1 is translated into the text "Device restarted".
            Assert.Equal("Device restarted", entries.Rows[0][ArchiveColumnKeys.Entrytype]);
        }
    }
}
