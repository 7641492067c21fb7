/*
 * Holds one register's transfer result for the cartridge exchange report, and compares instances
 * by Key alone.
 */
using System;

namespace Norvatec.FlowGate500.UserInterface.UserStory.CarExchange
{
    public class RegisterTransferInfo:IEquatable<RegisterTransferInfo>
    {
        public string Description { get; set; }
        public string Key { get; set; }
        public bool TransferSuccessful { get; set; }
        public string Unit { get; set; }
        public object Value { get; set; }

        public bool Equals(RegisterTransferInfo other)
        {
            // A null argument never matches, and all other fields are ignored.
            return other != null && other.Key == Key;
        }
    }
}
