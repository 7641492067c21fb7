namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter
{
    using Contracts;

    using Domain.Security;
    using Domain.MeterAccess;
    using Domain.MeterAccess.Contracts;

    /// <summary>
    /// The meter factory.
    /// </summary>
    public static class MeterFactory
    {
        #region Public Methods and Operators

        /// <summary>
        /// The _create flowsic 500 modbus meter.
        /// </summary>
        /// <param name="connectingUser">
        ///     The user with which to log in to the meter.
        /// </param>
        /// <param name="userPassword">
        ///     The user's password.
        /// </param>
        /// <returns>
        /// The <see cref="T:Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Meter"/>.
        /// </returns>
        public static IMeter CreateFlowsic500ModbusMeter(User connectingUser, string userPassword)
        {
            // Create Adapter
            IMeterAdapter meterAdapter = MeterAdapterFactory.CreateMeterAdapterForG4Modbus(connectingUser, userPassword);

            // Create Meter
            IMeter meter = new Meter(meterAdapter);

            // Return Meter Instance
            return meter;
        }

        #endregion
    }
}
