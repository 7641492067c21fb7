/*
 * Forms the common surface of both driver kinds: a name, a version and a DriverType, plus start,
 * shutdown and device-information calls that take untyped parameters. It also declares events for
 * errors, start, shutdown and work, each carrying OnDriverEventArgs.
 */
using System;

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface IDriver
    {
        event EventHandler<OnDriverEventArgs> OnError;

        event EventHandler<OnDriverEventArgs> OnShutDownDriver;

        event EventHandler<OnDriverEventArgs> OnStartDriver;

        event EventHandler<OnDriverEventArgs> OnWork;

        string Name { get; }

        DriverType Type { get; }

        Version Version { get; }

        bool SetDeviceInformation(params object[] param);

        bool ShutDown(params object[] param);

        bool Start(params object[] param);
    }
}
