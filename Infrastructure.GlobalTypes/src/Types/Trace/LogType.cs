/*
 * Names trace severity levels; Error carries the explicit value 1.
 */
namespace Norvatec.FlowGate500.Infrastructure.GlobalTypes.Types.Trace
{
    public enum LogType
    {
        Error = 1
    }
}
