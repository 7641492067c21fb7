/*
 * Tells communication drivers apart from device drivers; IDriver.Type reports one of these values.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum DriverType
    {
        Communication,
        Device
    }
}
