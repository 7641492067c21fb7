/*
 * Steps that RevolvingActionProcessor runs on its thread. Apart from ContinuousReadAction, each
 * returned MeterAction becomes the processor's next state unless another action was set in the
 * meantime.
 */
namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    public interface IActionProcessorAdapter
    {
        MeterAction CloseConnectionAction();

        MeterAction ConnectAction();

        MeterAction ContinuousReadAction();

        MeterAction DownloadParametersAction();

        MeterAction ExecuteAction();

        MeterAction PrepareReadAction();

        MeterAction SynchronizeRegisterAction();
    }
}
