#region
using System.Collections.Generic;
using System.IO;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Driver.Device.G4;
#endregion

namespace Norvatec.FlowGate500.Driver.Service
{
    /// <summary>
    /// Regular driver loader for G4 files.
    /// </summary>
    public class G4DriverLoader : IDriverLoader
    {
        #region Fields
        private readonly string _path = @"..\..\..\Driver.Service\Drivers";
        private readonly string _searchPattern = @"*.drv";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="G4DriverLoader"/> class.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="searchPattern">
        /// The search pattern.
        /// </param>
        public G4DriverLoader(string path, string searchPattern)
        {
            // A relative path is resolved against the process's current directory at construction,
            // not when Load runs.
            _path = Path.GetFullPath(path);
            _searchPattern = searchPattern;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Load driver with defined settings in G4DriverLoader.
        /// </summary>
        /// <returns>
        /// A list of driver element.
        /// </returns>
        public IEnumerable<IDeviceDriver> Load()
        {
            // Files are read only when the result is enumerated, because Load is an iterator.
            return Load(_path, _searchPattern);
        }

        /// <summary>
        /// Load driver.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="searchPattern">
        /// The search pattern.
        /// </param>
        /// <returns>
        /// A list of driver element.
        /// </returns>
        public IEnumerable<IDeviceDriver> Load(string path, string searchPattern)
        {
            // GetFullPath and GetFiles run on the first MoveNext. A missing directory therefore
            // throws during enumeration, not at this call.
            var fullPath = Path.GetFullPath(path);
            var dirinfo = new DirectoryInfo(fullPath);

            // Subfolders are skipped. An empty folder yields an empty sequence.
            var driverFiles = dirinfo.GetFiles(searchPattern, SearchOption.TopDirectoryOnly);
            foreach (var file in driverFiles)
            {
                IDeviceDriver driver = new G4Driver();
                // Each file is parsed as it is yielded; a file that does not load yields no driver.
                if (driver.LoadDrvFile(file.FullName))
                {
                    yield return driver;
                }
            }
        }
        #endregion
    }
}
