using System;
using Norvatec.FlowGate500.Domain.MeterAccess.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Driver.Service;
using Norvatec.Floswic500.Driver.Comm.Modbus;

namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    /// <summary>
    /// Creates a <see cref="MeterAdapter"/> object depeding on the passed type 
    /// and sets preconditions for connectivity.
    /// </summary>
    public static class MeterAdapterFactory
    {
        private const string G4DriverPath = ".";
        private const string G4DriverSearchPattern = @"RegisterMap_V10000.xml";

        /// <summary>
        /// Created on first read of DiriverRepository. Assigning null makes the next read build a
        /// new repository from the file loader.
        /// </summary>
        private static IReadonlyDeviceDriverRepository _diriverRepository;

        /// <summary>
        /// Repository Pattern :Abtraktion der Datenzugriffsschicht
        /// </summary>
        public static IReadonlyDeviceDriverRepository DiriverRepository
        {
            get
            {
                if (_diriverRepository == null)
                {
                    // The relative path is resolved against the process working directory, not the
                    // assembly folder. Only files matching the search pattern are loaded.
                    IDriverLoader loader = new G4DriverLoader(G4DriverPath, G4DriverSearchPattern);
                    _diriverRepository = new DeviceDriverRepository(loader);
                }
                return _diriverRepository;
            }

            set
            {
                _diriverRepository = value;
            }
        }

        /// <summary>
        /// Creates instance of <see cref="MeterAdapter"/> set with a G4 driver and a Modbus driver
        /// </summary>
        /// <remarks>
        /// Gets driver instances from <see cref="DiriverRepository"/> if available, 
        /// otherwise drivers are set to default drivers.
        /// </remarks>
        public static IMeterAdapter
            CreateMeterAdapterForG4Modbus(User connectingUser, string userPassword)
        {
            // The getter never returns null, so the fallback is only taken when the repository
            // holds no drivers. Then the default register map file is loaded instead.
            IDeviceDriver g4driver = (DiriverRepository != null && !DiriverRepository.IsEmpty)
                            ? DiriverRepository.GetFirstByName("G4Driver")
                            : GetDefaultG4Driver();

            // The Modbus driver always comes from GetDefaultModbusDriver; the repository is never
            // asked for one.
            IModbusDriver modbusDriver = GetDefaultModbusDriver();

            // The repository is passed on as well as the chosen driver, so the adapter can pick a
            // different driver later.
            IMeterAdapter meterAdapter
                = new MeterAdapter(g4driver, DiriverRepository, modbusDriver, connectingUser, userPassword);

            return meterAdapter;
        }

        /// <summary>
        /// Default driver is RegisterMap_V10200
        /// </summary>
        private static IDeviceDriver GetDefaultG4Driver()
        {
            // The name and the empty Version are passed through as they stand; the register map
            // comes from the file loaded next.
            IDeviceDriver g4Driver = G4DriverFactory.CreateDeviceDriver("foo", new Version());
            g4Driver.LoadDrvFile("RegisterMap_V10200.xml");
            return g4Driver;
        }

        /// <summary>
        /// Default IModbusDriver Implementation
        /// </summary>
        private static IModbusDriver GetDefaultModbusDriver()
        {
            IModbusDriver modbusDriver = CommunicationDriverFactory.CreateModbusDriver("bar", new Version());
            // Positional device information handed to the driver. Keep the element order as it is.
            object[] arg = new object[] { "FLOWSIC500", "3500" };
            modbusDriver.SetDeviceInformation(arg);
            return modbusDriver;
        }
    }
}
