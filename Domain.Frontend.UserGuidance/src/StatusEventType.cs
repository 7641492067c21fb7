/*
 * Severity of a status entry; Undefined is the zero default.
 */
namespace Norvatec.FlowGate500.Domain.Frontend.UserGuidance
{
    public enum StatusEventType
    {
        Undefined = 0,
        Error = 1,
        Warning = 2,
        Information = 3
    };
}
