/*
 * Describes one meter value for display and editing: its key, type, limits, unit, format, default
 * and choice list, plus read and write rights and what a write needs (configuration mode, open
 * lock). Meter.CreateAllValues fills these from the cached register description and refreshes
 * Value from the register cache, and IDataErrorInfo lets editors report invalid input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts
{
    /// <summary>
    /// One meter value as the user interface shows and edits it.
    /// </summary>
    public interface IValueInfoSet : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        object Default { get; set; }

        FifoData FifoData { get; set; }

        string Format { get; set; }

        bool IsParam { get; set; }

        bool IsReadAuthorized { get; set; }

        bool IsReadOnly { get; }

        bool IsWritable { get; }

        bool IsWriteAuthorized { get; set; }

        bool IsWriteConfigModeRequired { get; set; }

        bool IsWriteOpenLockRequired { get; set; }

        string Key { get; set; }

        /// <summary>
        /// Meter sets this to two characters per register for string values and zero for all
        /// others.
        /// </summary>
        int Length { get; set; }

        double? Max { get; set; }

        double? Min { get; set; }

        string ParameterSection { get; set; }

        IEnumerable<RangeItem> Range { get; set; }

        IEnumerable<UserRole> ReadAccessRoles { get; set; }

        Type Type { get; set; }

        string Unit { get; set; }

        /// <summary>
        /// Holds the value in display units: Meter translates from cache units on reading and back
        /// on writing.
        /// </summary>
        object Value { get; set; }

        IEnumerable<UserRole> WriteAccessRoles { get; set; }

        bool TryReset();
    }
}
