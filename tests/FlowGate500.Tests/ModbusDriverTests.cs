/*
 * Tests the Modbus driver against a hand-driven slave on the other end of a virtual serial cable.
 * Each step starts a driver call on a background task, reads the request frame the driver sends,
 * writes back a scripted reply, and then checks the result and the driver's error state. The steps
 * run in order on one connection: a reply with a bad CRC, an exception reply, a write, and a valid
 * read. The error counter carries over from one step to the next.
 */
using System.IO.Ports;
using System.Threading.Tasks;
using Norvatec.Floswic500.Driver.Comm.Modbus;
using Xunit;

namespace FlowGate500.Tests
{
    public class ModbusDriverTests
    {
        /// <summary>
        /// The test plays the slave on the other end of a virtual cable. Expected frames are the
        /// Modbus specification's (CRC low byte first).
        /// </summary>
        [Fact]
        public async Task RequestFrames_MatchTheSpec_AndBadCrcOrExceptionRepliesAreErrors()
        {
            using var cable = new MeterStandIn(withMeter: false);
            // The 5000 ms read timeout makes Receive throw if the driver never sends its request.
            using var slave = new SerialPort(cable.DevPort, 38400) { ReadTimeout = 5000 };
            slave.Open();
            var driver = new ModbusDriver { Settings = new object[] { 0, "1", cable.AppPort, "38400", 8, "n", 1, 2000, 0, "false" } };
            Assert.True(driver.OpenConnection());

            // GetValue blocks until a reply arrives, so it runs on a task while this thread plays
            // the slave.
            Task<object> read = Task.Run(() => driver.GetValue(0, 10));
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD }, Receive(slave, 8));
            // The two trailing zero bytes stand where the CRC belongs, so the frame fails its
            // check.
            Answer(slave, 0x01, 0x03, 0x02, 0x00, 0x05, 0x00, 0x00);
            Assert.Null(await read);
            Assert.Equal(ModbusDriver.ErrorBadReply, driver.TransmissionQuality.LastError);

            read = Task.Run(() => driver.GetValue(0, 10));
            Receive(slave, 8);
            // Function code 0x83 is 0x03 with the high bit set, which marks a Modbus exception
            // reply; its exception code 2 becomes LastError.
            Answer(slave, 0x01, 0x83, 0x02, 0xC0, 0xF1);
            Assert.Null(await read);
            Assert.Equal(2, driver.TransmissionQuality.LastError);
            // Both failed exchanges so far are counted.
            Assert.Equal(2, driver.ErrorCounter.Counts);

            Task<object> write = Task.Run(() => driver.SetValue(100, new byte[] { 0x00, 0x07 }));
            // Address 100 is sent as 0x0064, followed by one register, a byte count of 2, and the
            // two data bytes.
            Assert.Equal(new byte[] { 0x01, 0x10, 0x00, 0x64, 0x00, 0x01, 0x02, 0x00, 0x07, 0xEF, 0xB6 }, Receive(slave, 11));
            Answer(slave, 0x01, 0x10, 0x00, 0x64, 0x00, 0x01, 0x40, 0x16);
            Assert.Equal(0, await write);
            // One successful exchange brings the counter back to zero.
            Assert.Equal(0, driver.ErrorCounter.Counts);

            read = Task.Run(() => driver.GetValue(0, 1));
            Receive(slave, 8);
            Answer(slave, 0x01, 0x03, 0x02, 0x12, 0x34, 0xB5, 0x33);
            Assert.Equal(new byte[] { 0x12, 0x34 }, await read);
            driver.CloseConnection();
        }

        private static byte[] Receive(SerialPort port, int count)
        {
            var buffer = new byte[count];
            // SerialPort.Read may return fewer bytes than requested, so the loop keeps reading
            // until count bytes have arrived.
            for (int received = 0; received < count;)
                received += port.Read(buffer, received, count - received);
            return buffer;
        }

        private static void Answer(SerialPort port, params byte[] frame)
        {
            port.Write(frame, 0, frame.Length);
        }
    }
}
