using Norvatec.FlowGate500.Driver.Contracts;

namespace Norvatec.Floswic500.Driver.Comm.Modbus
{
    /// <summary>
    /// One Modbus master for all three links; which one is used follows from the Settings array.
    /// </summary>
    public interface IModbusDriver
        : ISerialModbusDriver, IModemModbusDriver, IEthernetModbusDriver
    {
    }
}
