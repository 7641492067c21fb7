namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts
{
    /// <summary>
    /// Operating mode of the meter, as the REG_SYS_STATUS bits report it.
    /// </summary>
    public enum MeterMode
    {
        Normal,
        Configuration,
        Calibration
    }

    public enum MeterConnectionState
    {
        DISCONNECTED,
        CONNECTED
    }

    public enum MeterOperationState
    {
        None,
        Ok,
        Warning,
        Error
    }
}
