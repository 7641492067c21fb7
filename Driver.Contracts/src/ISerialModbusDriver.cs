/*
 * Holds the serial port name and framing settings for Modbus over a serial line, together with the
 * Modbus type, the slave address, and the normal and extra timeouts in milliseconds.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface ISerialModbusDriver
        : ICommunicationDriver, IDriver
    {
        int Baudrate { get; set; }

        int DataBits { get; set; }

        int ExtratimeoutInMS { get; set; }

        int ModbusType { get; set; }

        int NormalTimeoutInMS { get; set; }

        char Parity { get; set; }

        string PortName { get; set; }

        int SlaveAdress { get; set; }

        int StopBits { get; set; }
    }
}
