/*
 * Selects how IDeviceDriver formats or reformats counter, time and date values; None has value 0
 * and is the default.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum ValueConversionType
    {
        None,
        Fl500CounterVm,
        Fl500CounterVb,
        Fl500Time,
        Fl500TimeHHMM,
        Fl500Date,
        Fl500DataTime,
        Fl500Timestamp
    }
}
