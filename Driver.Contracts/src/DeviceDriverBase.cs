/*
 * Empty base class with only a parameterless constructor and no state.
 */
#region Imports

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class DeviceDriverBase
    {
        #region Constructors

        public DeviceDriverBase()
        {
        }

        #endregion
    }
}
