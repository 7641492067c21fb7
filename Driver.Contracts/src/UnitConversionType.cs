/*
 * Selects a unit conversion for counter values; None has value 0 and is the default.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum UnitConversionType
    {
        None,
        Fl500CounterVm,
        Fl500CounterVb
    }
}
