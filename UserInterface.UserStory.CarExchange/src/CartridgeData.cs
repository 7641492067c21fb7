/*
 * Mutable holder for a cartridge's serial number, type key, checksums, meter units and validity
 * flag, with placeholder defaults until a caller sets them.
 */
using System;

namespace Norvatec.FlowGate500.UserInterface.UserStory.CarExchange
{
    public class CartridgeData
    {
        /// <summary>
        /// Starts invalid with placeholder text; FirmwareCRC and MeterUnits are not set here and
        /// keep their type defaults.
        /// </summary>
        public CartridgeData()
        {
            IsValid = false;
            SerialNumber = "00000000";
            TypeKey = "FL5-......";
            UserParameterCRC = 0;
            MetrologyCRC = 0;
        }

        public long FirmwareCRC { get; set; }
        public bool IsValid { get; set; }
        public long MetrologyCRC { get; set; }
        public string SerialNumber { get; set; }
        public String TypeKey { get; set; }
        public long UserParameterCRC { get; set; }
        public Driver.Contracts.MeterUnits MeterUnits { get; set; }
    }
}
