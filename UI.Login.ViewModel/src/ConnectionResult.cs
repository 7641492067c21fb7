/*
 * Lists the connect and login outcomes the login dialog can show, each Description naming the text
 * shown for it. The login view model maps the meter's connection flags onto these members in a
 * fixed priority, uses DeviceConnected for success, and uses ConnectionClosed both for a cancelled
 * connect and for a failure matching none of the flags it checks.
 */
using System.ComponentModel;

namespace Norvatec.FlowGate500.UI.Login.ViewModel
{
    /// <summary>
    /// Outcome of a connect or login as the login dialog shows it; the description is the
    /// LoginText key of its text.
    /// </summary>
    public enum ConnectionResult
    {
        [Description("ConnectionResultDeviceConnected")]
        DeviceConnected,

        [Description("ConnectionResultCantPortOpen")]
        CantPortOpen,

        [Description("ConnectionResultCantReadDeviceId")]
        CantReadDeviceId,

        [Description("ConnectionResultCantReadDeviceStatus")]
        CantReadDeviceStatus,

        [Description("ConnectionResultCantReadInterfaceVersion")]
        CantReadInterfaceVersion,

        [Description("ConnectionResultCantSetUserId")]
        CantSetUserId,

        [Description("ConnectionResultConnectionClosed")]
        ConnectionClosed,

        [Description("ConnectionResultDeviceTypeNotSuported")]
        DeviceTypeNotSuported,

        [Description("ConnectionResultDriverNotFound")]
        DriverNotFound,

        [Description("ConnectionResultIncorrectPassword")]
        IncorrectPassword,

        [Description("ConnectionResultInvalidSettings")]
        InvalidSettings,

        [Description("ConnectionResultMeterNotFound")]
        MeterNotFound
    }
}
