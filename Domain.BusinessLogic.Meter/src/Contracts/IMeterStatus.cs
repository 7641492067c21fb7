/*
 * Connection, lock, logbook and mode state of a meter, with settable properties whose changes are
 * announced through PropertyChanged.
 */
using System.ComponentModel;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts
{
    public interface IMeterStatus : INotifyPropertyChanged
    {
        MeterConnectionState ConnectionState { get; set; }

        bool IsConnected { get; set; }

        bool IsLocked { get; set; }

        bool IsRecordLogFilled { get; set; }

        MeterMode Mode { get; set; }

        MeterOperationState OperationState { get; set; }
    }
}
