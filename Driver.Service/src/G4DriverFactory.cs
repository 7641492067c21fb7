namespace Norvatec.FlowGate500.Driver.Service
{
    #region
    using System;
    using Norvatec.FlowGate500.Driver.Contracts;
    using Norvatec.FlowGate500.Driver.Device.G4;
    #endregion

    /// <summary>
    /// Factory for the G4 communication driver.
    /// </summary>
    public class G4DriverFactory
    {
        #region Methods
        /// <summary>
        /// Factory method for creating G4driver instances
        /// </summary>
        /// <param name="name">The name of the needed driver</param>
        /// <param name="version">The version of the needed driver</param>
        /// <returns>A driver instance or null if no suitable driver was found.</returns>
        public static IDeviceDriver CreateDeviceDriver(string name, Version version)
        {
            // Every call returns a new G4Driver with no file loaded. Name and version do not
            // affect which driver is built.
            return new G4Driver();
        }
        #endregion
    }
}
