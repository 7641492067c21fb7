/*
 * Gives view models access to register values of the meter held in the user session. The
 * constructor copies the read-once and continuously read key lists, StartDataBinding registers
 * those keys with the meter, and GetMeterValue then hands out copies of the meter's current values
 * for those keys. The meter field is captured at construction and used for setup, while GetMeter
 * and GetMeterValue read the session's connected meter each time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.Session;

#endregion

namespace Norvatec.FlowGate500.UserInterface.ViewModel.Contracts
{
    public class DataProvider
    {
        /// <summary>
        /// Sixty minutes, used as the FIFO window when a caller asks for FIFO data but passes no
        /// span.
        /// </summary>
        static readonly TimeSpan DefaultFifoDataTimeSpan = new TimeSpan(0, 0, 60, 0);

        /// <summary>
        /// Captured once in the constructor, so the setup calls keep using the meter that was
        /// connected at that time.
        /// </summary>
        IMeter meter;
        IList<string> readContinuousKeys;
        IList<string> readOnceKeys;
        string userStoryName;

        public DataProvider() : this(new List<string>(), new List<string>())
        {
        }

        /// <summary>
        /// The keys are copied into new lists only when a meter is connected; otherwise both key
        /// fields stay null.
        /// </summary>
        public DataProvider(IEnumerable<string> readOnceKeys, IEnumerable<string> readContinuousKeys)
        {
            if (UserSession.ConnectedMeter != null)
            {
                meter = UserSession.ConnectedMeter;
                this.readOnceKeys = new List<string>(readOnceKeys);
                this.readContinuousKeys = new List<string>(readContinuousKeys);
            }
        }

        public IMeter GetMeter()
        {
            return UserSession.ConnectedMeter;
        }

        /// <summary>
        /// Returns null without a connected meter or its values, throws for a key in neither list,
        /// and returns an empty ValueInfo for a listed key the meter lacks. Either list allows the
        /// key, whatever readContinuously says.
        /// </summary>
        public ValueInfo GetMeterValue(string regKey, bool readContinuously = false, bool createFifoData = false, TimeSpan fifoDataTimeSpan = default(TimeSpan))
        {
            if (UserSession.ConnectedMeter != null && UserSession.ConnectedMeter.Values != null)
            {
                if (readOnceKeys.Contains(regKey) || readContinuousKeys.Contains(regKey))
                {
                    if (readContinuously)
                    {
                        if (createFifoData && UserSession.ConnectedMeter.Values.Contains(regKey))
                        {
                            // An omitted argument is default(TimeSpan), which equals
                            // TimeSpan.Zero, so a call with only regKey, true, true gets a one
                            // hour window.
                            if (fifoDataTimeSpan.Equals(TimeSpan.Zero))
                            {
                                fifoDataTimeSpan = DefaultFifoDataTimeSpan;
                            }

                            // The FIFO is stored on the meter's own entry, so the copy returned
                            // below carries it.
                            UserSession.ConnectedMeter.Values[regKey].FifoData =
                                UserSession.ConnectedMeter.CreateRegisterFifo(regKey, fifoDataTimeSpan);
                        }
                    }

                    if (UserSession.ConnectedMeter.Values.Contains(regKey))
                    {
                        // A copy is returned so that a caller changing the result does not alter
                        // the meter's entry.
                        return DeepCopyValueInfo(UserSession.ConnectedMeter.Values[regKey]);
                    }
                    else
                    {
                        return new ValueInfo(null);
                    }
                }

                throw new ArgumentException(string.Format("Register key {0} not initialized for usage.", regKey));
            }

            return null;
        }

        public void SetupReadAlwaysValues(IList<string> readAlwaysKeys)
        {
            meter.SetupReadAlwaysValues(readAlwaysKeys);
        }

        public void StartDataBinding(string userStoryName)
        {
            this.userStoryName = userStoryName;

            // Both lists are null when no meter was connected at construction.
            if (readOnceKeys != null)
            {
                meter.SetupReadOnceValues(readOnceKeys);
            }

            if (readContinuousKeys != null)
            {
                // Continuous keys are registered under the user story name, which ClearDataBinding
                // later passes back to the meter.
                meter.SetupReadTemporarilyValues(userStoryName, readContinuousKeys);
            }
        }

        /// <summary>
        /// Range gets a new list of new RangeItem objects, while every other member is assigned
        /// straight from the source.
        /// </summary>
        static ValueInfo DeepCopyValueInfo(IValueInfoSet valueInfoSet)
        {
            var newRange = new List<RangeItem>();

            foreach (RangeItem r in valueInfoSet.Range)
            {
                newRange.Add(new RangeItem(r.Key, r.Name, r.Description));
            }

            return new ValueInfo(valueInfoSet)
            {
                Value = valueInfoSet.Value,
                Min = valueInfoSet.Min,
                Max = valueInfoSet.Max,
                Range = newRange,
                Format = valueInfoSet.Format,
                Key = valueInfoSet.Key,
                Type = valueInfoSet.Type,
                Unit = valueInfoSet.Unit,
                Default = valueInfoSet.Default,
                IsWritable = valueInfoSet.IsWritable,
                IsReadOnly = valueInfoSet.IsReadOnly,
                IsReadAuthorized = valueInfoSet.IsReadAuthorized,
                IsWriteAuthorized = valueInfoSet.IsWriteAuthorized,
                IsWriteConfigModeRequired = valueInfoSet.IsWriteConfigModeRequired,
                IsWriteOpenLockRequired = valueInfoSet.IsWriteOpenLockRequired,
                ReadAccessRoles = valueInfoSet.ReadAccessRoles,
                WriteAccessRoles = valueInfoSet.WriteAccessRoles,
                Length = valueInfoSet.Length,
                FifoData = valueInfoSet.FifoData
            };
        }

        /// <summary>
        /// Uses the userStoryName stored by StartDataBinding.
        /// </summary>
        void ClearDataBinding()
        {
            meter.ClearReadTemporarilyValues(userStoryName);
        }
    }
}
