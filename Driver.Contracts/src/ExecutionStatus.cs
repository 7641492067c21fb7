/*
 * Carries a DeviceCommand with its argument array in, and result data with an error code out; the
 * constructor starts from None, null arrays and error 0.
 */
#region Imports



#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class ExecutionStatus
    {
        #region Constructors

        public ExecutionStatus()
        {
            InputCommand = DeviceCommand.None;
            InputCommandData = null;
            ReturnedError = 0;
            ReturnedData = null;
        }

        #endregion

        #region Properties

        public DeviceCommand InputCommand { get; set; }

        public object[] InputCommandData { get; set; }

        public object[] ReturnedData { get; set; }

        public int ReturnedError { get; set; }

        #endregion
    }
}
