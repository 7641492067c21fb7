using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Domain.MeterAccess.Contracts;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// A virtual serial cable (socat, two linked ptys) and, unless withMeter is false, the meter
    /// stand-in (stubs/MeterSimulator) on its device end. AppPort is the end for the program.
    /// </summary>
    internal sealed class MeterStandIn : IDisposable
    {
        private readonly Process _socat;
        private readonly Process _meter;

        public MeterStandIn(bool withMeter = true)
        {
            string stem = "/tmp/fg500-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            AppPort = stem + "-app";
            DevPort = stem + "-dev";
            _socat = Start("socat", $"-d -d pty,raw,echo=0,link={AppPort} pty,raw,echo=0,link={DevPort}", "starting data transfer loop");
            if (!withMeter)
                return;

            // The test project builds the stand-in: bin/<Configuration>/<tfm>/ here, bin/<Configuration>/net10.0/ there.
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/', '\\')));
            string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/MeterSimulator/bin",
                                                       configuration, "net10.0/MeterSimulator.dll"));
            _meter = Start("dotnet", $"\"{dll}\" {DevPort}", "ready");
        }

        public string AppPort { get; }

        public string DevPort { get; }

        /// <summary>
        /// The meter as the program builds it (MeterFactory), with the settings' serial port set to
        /// the program end of this cable.
        /// </summary>
        public IMeter CreateMeter(Users user, string password)
        {
            AppSettingsService.Init();
            AppSettingsService.AppSettings[Names.PortName].Value = AppPort;
            return MeterFactory.CreateFlowsic500ModbusMeter(new User { ID = (int)user }, password);
        }

        /// <summary>
        /// That meter connected, with its values created.
        /// </summary>
        public IMeter ConnectMeter(Users user, string password)
        {
            IMeter meter = CreateMeter(user, password);
            Assert.Equal(MeterConnectionResult.None, meter.Connect());
            meter.CreateAllValues(true);
            return meter;
        }

        /// <summary>
        /// Ends the stand-in, as if the meter were unplugged; the cable stays.
        /// </summary>
        public void StopMeter()
        {
            _meter.Kill(true);
            _meter.WaitForExit();
        }

        /// <summary>
        /// An operator's input line to the stand-in ("REG_KEY value" sets that register).
        /// </summary>
        public void Input(string line)
        {
            _meter.StandardInput.WriteLine(line);
            _meter.StandardInput.Flush();
        }

        public void Dispose()
        {
            foreach (Process process in new[] { _meter, _socat })
            {
                if (process == null)
                    continue;
                if (!process.HasExited)
                    process.Kill(true);
                process.WaitForExit();
                process.Dispose();
            }

            File.Delete(AppPort);
            File.Delete(DevPort);
        }

        /// <summary>
        /// Starts the program and waits until it prints the given text (on either stream).
        /// </summary>
        private static Process Start(string program, string arguments, string readyText)
        {
            var ready = new ManualResetEventSlim();
            var output = new System.Text.StringBuilder();
            var process = new Process
                          {
                              StartInfo = new ProcessStartInfo(program, arguments)
                                          {
                                              RedirectStandardInput = true,
                                              RedirectStandardOutput = true,
                                              RedirectStandardError = true,
                                              UseShellExecute = false
                                          }
                          };
            DataReceivedEventHandler watch = (sender, e) =>
                                             {
                                                 lock (output)
                                                     output.AppendLine(e.Data);
                                                 if (e.Data != null && e.Data.Contains(readyText))
                                                     ready.Set();
                                             };
            process.OutputDataReceived += watch;
            process.ErrorDataReceived += watch;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(30)))
            {
                if (!process.HasExited)
                    process.Kill(true);
                lock (output)
                    throw new InvalidOperationException($"{program} {arguments} did not get ready:\n{output}");
            }

            return process;
        }
    }
}
