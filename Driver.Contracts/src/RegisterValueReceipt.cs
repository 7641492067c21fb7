/*
 * Plain data holder pairing a register Name with its Value, a Timestamp, the RequestParams object
 * and an ErrorCode held as text.
 */
#region Imports

using System;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class RegisterValueReceipt
    {
        #region Constructors

        #endregion

        #region Properties

        public string ErrorCode { get; set; }

        public string Name { get; set; }

        public object RequestParams { get; set; }

        public DateTime Timestamp { get; set; }

        public object Value { get; set; }

        #endregion
    }
}
