using System;

namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    /// <summary>
    /// Each member is a single bit, so values can be combined; for example, Idle|ContinuouslyRead =
    /// 0x21. WaitOnActionCompletion tests for these bits with a mask.
    /// </summary>
    [Flags]
    public enum MeterAction
    {
        /// <summary>
        /// Standard state
        /// </summary>
        None = 0,

        /// <summary>
        /// A RevolvingActionProcessor thread is in idle state and waits for commands
        /// </summary>
        Idle = 0x00000001,

        /// <summary>
        /// Meter is connected.
        /// </summary>
        Connect = 0x00000002,

        /// <summary>
        /// Register lists are synchronized.
        /// </summary>
        SynchronizeRegisters = 0x00000004,

        /// <summary>
        /// Downloads parameter data and builds up internal data table.
        /// </summary>
        DownloadParameters = 0x00000008,

        /// <summary>
        /// Prepares cyclic read.
        /// </summary>
        PrepareContinuousRead = 0x00000010,

        /// <summary>
        /// Continuous read process.
        /// </summary>
        ContinuouslyRead = 0x00000020,

        /// <summary>
        /// Execute user command.
        /// </summary>
        ExecuteCommand = 0x00000040,

        /// <summary>
        /// Meter reconnect after connection loss.
        /// </summary>
        Reconnect = 0x00000080,

        /// <summary>
        /// Closes out meter connection.
        /// </summary>
        CloseConnection = 0x00000100,

        /// <summary>
        /// Aborts restart process.
        /// </summary>
        Abort = 0x00000200
    }
}
