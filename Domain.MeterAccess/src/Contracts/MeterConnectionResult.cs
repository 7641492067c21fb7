using System;

namespace Norvatec.FlowGate500.Domain.MeterAccess.Contracts
{
    /// <summary>
    /// Outcome of a connection attempt; None is success, Idle an attempt not yet finished.
    /// </summary>
    [Flags]
    public enum MeterConnectionResult
    {
        None = 0,
        Idle = 0x0001,
        ConnectionFailed = 0x0002,
        DeviceNotFound = 0x0004,
        WrongDevice = 0x0008,
        InterfaceVersionError = 0x0010,
        SystemStatusError = 0x0020,
        WrongUser = 0x0040,
        ChangePasswordError = 0x0080,
        RegisterMapNotFound = 0x0100,
        MissingSettings = 0x0200
    }
}
