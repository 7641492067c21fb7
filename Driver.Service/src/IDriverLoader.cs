#region
using System.Collections.Generic;
using Norvatec.FlowGate500.Driver.Contracts;
#endregion

namespace Norvatec.FlowGate500.Driver.Service
{
    /// <summary>
    /// Interface for loaders that are able to load driver.
    /// </summary>
    public interface IDriverLoader
    {
        #region Methods
        /// <summary>
        /// Load the drivers.
        /// </summary>
        /// <returns>
        /// A list of drivers.
        /// </returns>
        IEnumerable<IDeviceDriver> Load();

        /// <summary>
        /// Load the driver from any storage that will be defined.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="searchPattern">
        /// The search Pattern.
        /// </param>
        /// <returns>
        /// Returns the driver list.
        /// </returns>
        IEnumerable<IDeviceDriver> Load(string path, string searchPattern);
        #endregion
    }
}
