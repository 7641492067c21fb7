/*
 * Names the kinds of work a driver reports through its events, from cache updates and register or
 * archive transfers to traffic and start or shutdown steps.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum EventActions
        : int
    {
        CacheUpdated,
        WriteRegisterCollection,
        ReadRegisterCollection,
        ReadSignal,
        ReadArchiv,
        ExecuteDeviceCommand,
        CommTx,
        CommRx,
        DataAvaiable,
        ErrorCounterThreshold,
        ShutDownDriver,
        StartDriver,
    }
}
