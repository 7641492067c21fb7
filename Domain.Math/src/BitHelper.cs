using System;

namespace Norvatec.FlowGate500.Domain.Math
{
    /// <summary>
    /// BitHelper Class, can be used to convert bits.
    /// </summary>
    public static class BitHelper
    {
        #region Public Methods

        /// <summary>
        /// Method that determines if the supplied bit in the supplied class is set to true.
        /// Supported types are: Int16,Int32,Int64,UInt16,UInt32,UInt64
        /// </summary>
        /// <param name="bitSource">Source of the bit value.</param>
        /// <param name="bitPosition">Bit position in source.</param>
        public static bool IsBitSet(
            this object bitSource,
            int bitPosition)
        {
            // Signed inputs are read as their two's complement bits.
            UInt64 valueToEvaluate = (bitSource is Int16 || bitSource is Int32 || bitSource is Int64)
                ? unchecked((UInt64)Convert.ToInt64(bitSource))
                : Convert.ToUInt64(bitSource);
            UInt64 bit = 1;
            // Put the 1 value on the correct position.
            bit <<= bitPosition;
            // Make the and compare
            return ((valueToEvaluate & bit) == bit);
        }

        #endregion Public Methods
    }
}
