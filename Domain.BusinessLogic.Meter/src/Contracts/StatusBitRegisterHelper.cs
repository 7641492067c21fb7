/*
 * Turns raw status register values into small result objects. The current-status register gives
 * two flags at fixed bit positions, the summary register only tells whether anything is recorded,
 * and the flow register splits into an error byte and a warning byte. A null register value counts
 * as zero, so every flag is false then.
 */
using Norvatec.FlowGate500.Domain.Math;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts
{
    /// <summary>
    /// Decodes the status registers: REG_SYS_STATUS_DETAIL (current status),
    /// REG_SYS_STATUS_DETAIL_SUM (status since the last summary reset) and REG_SYS_STATUS_FLOW
    /// (bits 0 to 7 flow errors, bits 8 to 15 flow warnings).
    /// </summary>
    public static class StatusBitRegisterHelper
    {
        /// <summary>
        /// Bit positions in REG_SYS_STATUS_DETAIL; they differ from the mode bits of REG_SYS_STATUS
        /// that Meter decodes.
        /// </summary>
        public const int HardwareLockOpenBit = 8;
        public const int CalibrationModeBit = 9;

        public static CurrentStatusContract GetCurrentStatus(object statusValue)
        {
            return new CurrentStatusContract
            {
                HardwareLockOpenInfo = statusValue != null && BitHelper.IsBitSet(statusValue, HardwareLockOpenBit),
                CalibrationModeError = statusValue != null && BitHelper.IsBitSet(statusValue, CalibrationModeBit)
            };
        }

        public static SummaryStatusContract GetSummaryStatus(object statusValue)
        {
            // Convert.ToUInt64 throws for negative or non-numeric values.
            return new SummaryStatusContract(statusValue == null ? 0 : System.Convert.ToUInt64(statusValue));
        }

        public static IFlowStatus GetFlowStatus(object statusValue)
        {
            ulong value = statusValue == null ? 0 : System.Convert.ToUInt64(statusValue);
            // Example: 0x0102 has bit 1 in the low byte (an error) and bit 8 in the high byte (a
            // warning), so both flags are true; bits above 15 are ignored.
            return new FlowStatus { ContainsAnyError = (value & 0x00FF) != 0, ContainsAnyWarning = (value & 0xFF00) != 0 };
        }

        private class FlowStatus : IFlowStatus
        {
            public bool ContainsAnyError { get; set; }

            public bool ContainsAnyWarning { get; set; }
        }
    }

    public class CurrentStatusContract
    {
        public bool HardwareLockOpenInfo { get; set; }

        public bool CalibrationModeError { get; set; }
    }

    public class SummaryStatusContract
    {
        private readonly ulong value;

        public SummaryStatusContract(ulong value)
        {
            this.value = value;
        }

        /// <summary>
        /// True while any status bit has been recorded since the last summary reset.
        /// </summary>
        public bool IsFilled()
        {
            return value != 0;
        }
    }

    public interface IFlowStatus
    {
        bool ContainsAnyError { get; }

        bool ContainsAnyWarning { get; }
    }
}
