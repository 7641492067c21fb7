/*
 * Creates a communication driver chosen by name and version.
 */
using System;

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface ICommunicationDriverFactory
    {
        ICommunicationDriver CreateCommunicationDriver(string name, Version version);
    }
}
