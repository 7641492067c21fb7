/*
 * Describes a connection-level driver that opens and closes a link and reads and writes values
 * through untyped object arrays. It also exposes its settings and open state, an error counter,
 * and transmission statistics kept in a TransmissionQuality.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public interface ICommunicationDriver
        : IDriver
    {
        ErrorCounter ErrorCounter { get; set; }

        bool IsOpen { get; }

        object[] Settings { get; set; }

        TransmissionQuality TransmissionQuality { get; }

        bool CloseConnection();

        object[] GetStatus();

        object GetValue(params object[] par);

        bool OpenConnection();

        object SetValue(params object[] par);
    }
}
