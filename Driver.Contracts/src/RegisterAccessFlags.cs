/*
 * Bit flags for a register's access rights. The write levels and write preconditions use bits 0x1
 * to 0x100, the read levels use 0x200 to 0x4000, and any of them can be combined with OR.
 */
using System;
using System.ComponentModel;

namespace Norvatec.FlowGate500.Driver.Contracts
{
    [Flags]
    public enum RegisterAccessFlags
    {
        /// <summary>
        /// UnReadable is zero, meaning no bits are set, so HasFlag(UnReadable) is true for every
        /// value; test for zero instead.
        /// </summary>
        [Description("UnReadable")] UnReadable = 0x00000000,
        //Schreibrechte
        [Description("WriteGuest")] // 0x00000001
        WriteGuest = 0x00000001,
        [Description("WriteOwner")] WriteOwner = 0x00000002,
        [Description("WriteUser")] WriteUser = 0x00000004,
        [Description("WriteAdmin")] WriteAdmin = 0x00000008,
        [Description("WriteService")] WriteService = 0x00000010,
        [Description("WriteFactory")] WriteFactory = 0x00000020,

        [Description("WriteMetrologyLogbook")] // 0x00000040
        WriteMetrologyLogbook = 0x00000040,
        [Description("WriteConfigRequired")] WriteConfigRequired = 0x00000080,
        [Description("WriteOpenLockRequired")] WriteOpenLockRequired = 0x00000100,

        //Leserechte
        [Description("ReadGuest")] // 0x00000200
        ReadGuest = 0x00000200,
        /// <summary>
        /// In the read bits User comes before Owner, the reverse of the write bits, so a read flag
        /// cannot be derived from a write flag by a fixed shift.
        /// </summary>
        [Description("ReadUser")] ReadUser = 0x00000400,
        [Description("ReadOwner")] ReadOwner = 0x00000800,
        [Description("ReadAdmin")] ReadAdmin = 0x00001000,
        [Description("ReadService")] ReadService = 0x00002000,
        [Description("ReadFactory")] ReadFactory = 0x00004000
    }
}
