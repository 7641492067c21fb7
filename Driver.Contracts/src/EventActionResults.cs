/*
 * Outcome or state values that accompany a driver event, numbered from 0 in declaration order.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum EventActionResults
        : int
    {
        Start,
        Warning,
        Error,
        Done,
        Succesfully,
        Off,
        On,
        InProgress,
        Reset
    }
}
