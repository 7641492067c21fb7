/*
 * Creates a device driver chosen by name and version.
 */
using System;

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface IDeviceDriverFactory
    {
        IDeviceDriver CreateDeviceDriver(string name, Version version);
    }
}
