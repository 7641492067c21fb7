using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace FlowGate500.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// Keeps the settings files away from the real user profile: the application data folder
        /// is a fresh temporary folder for the whole test run.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            string home = Path.Combine(Path.GetTempPath(), "fg500-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, ".config"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
        }
    }
}
