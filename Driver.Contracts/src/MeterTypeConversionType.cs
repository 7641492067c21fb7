/*
 * Selects a conversion for meter values; None has value 0 and is the default.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum MeterTypeConversionType
    {
        None,
        Fl500DateTime,
        Fl500Counter
    }
}
