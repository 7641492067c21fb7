/*
 * Extends the serial Modbus settings with modem dialing: the number, prefix, initialization and
 * hang-up strings, and the dial and init timeouts in milliseconds.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface IModemModbusDriver
        : ISerialModbusDriver, ICommunicationDriver, IDriver
    {
        string ModemDialNumber { get; set; }

        string ModemDialPräfix { get; set; }

        int ModemDialTimeoutInMS { get; set; }

        string ModemHangUp { get; set; }

        int ModemInitTimeoutInMS { get; set; }

        string ModemInitialization { get; set; }
    }
}
