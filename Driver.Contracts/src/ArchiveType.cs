/*
 * Lists the kinds of archive and logbook a device keeps, numbered from 0 in declaration order.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum ArchiveType
        : int
    {
        EventLogbook,
        ParameterLogbook,
        MetrologyLogbook,
        MonthlyArchive,
        DailyArchive,
        MeasurementPeriodArchive
    }
}
