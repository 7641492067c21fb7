/*
 * Carries whether a connect succeeded and the result the dialog shows.
 */
using System;

namespace Norvatec.FlowGate500.UI.Login.ViewModel
{
    public class ConnectResponseArgs : EventArgs
    {
        public bool IsConnectSuccessful { get; set; }

        public ConnectionResult ConnectionResult { get; set; }
    }
}
