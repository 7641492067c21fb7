// A stand-in for the meter (a device) on a serial line, for running and testing the service tool
// without the hardware. It is not the meter's firmware: it is a plain Modbus RTU slave whose
// registers are laid out from the register map file the program ships (RegisterMap_V10000.xml),
// hold the map's defaults at start and then what is written to them; it checks logins, acts on
// the CMD_* registers and records its own logbook entries (see Meter.cs).
//
//   dotnet run --project stubs/MeterSimulator -- <serial port> [slave address, default 1] [register map file]
//
// The map defaults to the copy next to this program. On Linux a virtual cable is
//   socat -d -d pty,raw,echo=0,link=/tmp/meter-app pty,raw,echo=0,link=/tmp/meter-dev
// with the stand-in on /tmp/meter-dev and the program on /tmp/meter-app.
// Answers function 03 and 16; other function codes get exception 01.
// Each line "REG_KEY value" on its standard input sets that register, as an operator applying a
// reference pressure or temperature to the device would (e.g. "REG_PRESSURE_AKT 12.5").

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Xml.Linq;

namespace MeterSimulator
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: MeterSimulator <serial port> [slave address] [register map]");
                return 2;
            }

            int slave = args.Length > 1 ? int.Parse(args[1]) : 1;
            string mapFile = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "RegisterMap_V10000.xml");
            var meter = new Meter(XDocument.Load(mapFile));

            using var port = new SerialPort(args[0], 38400, Parity.None, 8, StopBits.One);
            port.Open();
            Console.WriteLine($"MeterSimulator: slave {slave} on {args[0]}, map {mapFile}: ready");
            new Thread(() =>
                       {
                           string line;
                           while ((line = Console.ReadLine()) != null)
                           {
                               lock (meter)
                                   Console.WriteLine(meter.Input(line));
                           }
                       }) { IsBackground = true }.Start();

            var frame = new List<byte>();
            var buffer = new byte[512];
            while (true)
            {
                // A pause of more than a few characters ends a frame whose length is not known from its header.
                port.ReadTimeout = frame.Count == 0 ? SerialPort.InfiniteTimeout : 20;
                try
                {
                    int read = port.Read(buffer, 0, buffer.Length);
                    for (int i = 0; i < read; i++)
                        frame.Add(buffer[i]);
                    if (!IsComplete(frame))
                        continue;
                }
                catch (TimeoutException)
                {
                }

                Answer(port, slave, meter, frame.ToArray());
                frame.Clear();
            }
        }

        /// <summary>
        /// A request to read (8 bytes) or write (9 + byte count) is complete by its length.
        /// </summary>
        private static bool IsComplete(List<byte> frame)
        {
            if (frame.Count < 2)
                return false;
            if (frame[1] == Meter.ReadFunction)
                return frame.Count >= 8;
            if (frame[1] == Meter.WriteFunction)
                return frame.Count >= 7 && frame.Count >= 9 + frame[6];
            return false;
        }

        private static void Answer(SerialPort port, int slave, Meter meter, byte[] frame)
        {
            // A frame that is too short, damaged or for another slave gets no answer.
            if (frame.Length < 4 || frame[0] != slave || Crc(frame, frame.Length - 2) != (frame[frame.Length - 2] | frame[frame.Length - 1] << 8))
                return;

            var request = new byte[frame.Length - 3];
            Array.Copy(frame, 1, request, 0, request.Length);
            byte[] reply;
            lock (meter)
                reply = meter.Handle(request);
            var answer = new byte[reply.Length + 3];
            answer[0] = (byte)slave;
            reply.CopyTo(answer, 1);
            int crc = Crc(answer, answer.Length - 2);
            answer[answer.Length - 2] = (byte)crc;
            answer[answer.Length - 1] = (byte)(crc >> 8);
            port.Write(answer, 0, answer.Length);
        }

        /// <summary>
        /// CRC-16/Modbus (polynomial 0xA001, start 0xFFFF), sent low byte first.
        /// </summary>
        private static int Crc(byte[] data, int length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }

            return crc;
        }
    }
}
