/*
 * Adds the settings for Modbus over Ethernet: the IP address and port, the socket, normal and
 * extra timeouts in milliseconds, and the slave address.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface IEthernetModbusDriver
        : ICommunicationDriver, IDriver
    {
        string EthernetIpAddress { get; set; }

        int EthernetPortNumber { get; set; }

        int EthernetSockedTimeoutInMS { get; set; }

        int ExtratimeoutInMS { get; set; }

        int NormalTimeoutInMS { get; set; }

        int SlaveAdress { get; set; }
    }
}
