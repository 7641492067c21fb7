namespace Norvatec.FlowGate500.Driver.Service
{
    #region
    using Norvatec.FlowGate500.Driver.Contracts;
    using Norvatec.Floswic500.Driver.Comm.Modbus;
    using System;
    #endregion

    /// <summary>
    /// Communication driver factory.
    /// </summary>
    public static class CommunicationDriverFactory
    {
        #region Methods

        /// <summary>Factory method for creating driver instances</summary>
        /// <param name="name">The name of the needed driver</param>
        /// <param name="version">The version of the needed driver</param>
        /// <returns>A driver instance or null if no suitable driver was found.</returns>
        public static IModbusDriver CreateModbusDriver(string name, Version version)
        {
            // Every call returns a new ModbusDriver. Name and version do not affect the instance,
            // and the result is never null.
            return new ModbusDriver();
        }

        #endregion
    }
}
