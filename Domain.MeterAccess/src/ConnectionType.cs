/*
 * The three Modbus transports: serial line, serial via modem, Ethernet TCP.
 */
namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    public enum ConnectionType
    {
        ModbusSerial,

        ModbusSerialModem,

        ModbusEthernetTcp
    }
}
