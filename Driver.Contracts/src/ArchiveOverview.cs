/*
 * Reads the overall log status and the log warning level from a driver's register cache.
 * IsInitialized becomes true only when the status register is present and both reads report
 * TransitionError 0. If the status read fails, both values stay 0. If only the warning-level read
 * fails, ArchivStatus is set but IsInitialized stays false.
 */
#region Imports

using System;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class ArchiveOverview
    {
        #region Constructors

        public ArchiveOverview()
        {
            IsInitialized = false;
        }

        public ArchiveOverview(IDeviceDriver deviceDriver)
        {
            IsInitialized = false;
            RegisterInfoSet registerSet = deviceDriver.GetCacheValue(RegKey.REG_LOG_STATUS);

            if (registerSet != null && registerSet.TransitionError == 0)
            {
                ArchivStatus = Convert.ToUInt32(registerSet.ActualValue);

                registerSet = deviceDriver.GetCacheValue(RegKey.REG_LOG_WRNLEVEL);

                if (registerSet.TransitionError == 0)
                {
                    ArchivWarningLevel = Convert.ToUInt16(registerSet.ActualValue);

                    IsInitialized = true;
                }
            }
        }

        #endregion

        #region Properties

        public uint ArchivStatus { get; private set; }

        public int ArchivWarningLevel { get; private set; }

        public bool IsInitialized { get; private set; }

        #endregion
    }
}
