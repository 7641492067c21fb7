/*
 * Carries whether the login was granted and the result shown for it.
 */
using System;

namespace Norvatec.FlowGate500.UI.Login.ViewModel
{
    public class LoginResponseArgs : EventArgs
    {
        public bool IsAccessGranted { get; set; }

        public ConnectionResult ConnectionResult { get; set; }
    }
}
