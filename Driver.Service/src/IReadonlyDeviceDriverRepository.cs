#region
using System;
using System.Collections.ObjectModel;
using Norvatec.FlowGate500.Driver.Contracts;
#endregion


namespace Norvatec.FlowGate500.Driver.Service
{
    /// <summary>
    /// Read-only repository of device driver.
    /// </summary>
    public interface IReadonlyDeviceDriverRepository
    {
        #region Properties
        /// <summary>
        /// Drivers as read-only collection
        /// </summary>
        ReadOnlyCollection<IDeviceDriver> DriverCollection { get; }

        /// <summary>
        /// Is empty? 
        /// </summary>
        bool IsEmpty { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Get the first (maybe only) driver by name
        /// </summary>
        /// <param name="name">The driver name</param>
        /// <returns>A driver or null if nothing is found</returns>
        IDeviceDriver GetFirstByName(string name);

        /// <summary>
        /// Get the latest driver version.
        /// </summary>
        /// <param name="name">The driver name.</param>
        /// <returns>
        /// The driver with the latest version
        /// </returns>
        IDeviceDriver GetLatestVersion(string name);

        /// <summary>
        /// Get the specific driver version
        /// </summary>
        /// <param name="name">
        /// The driver name.
        /// </param>
        /// <param name="version">
        /// The version.
        /// </param>
        /// <returns>
        /// The driver with a specific version.
        /// </returns>
        IDeviceDriver GetSpecific(string name, Version version);
        #endregion
    }
}
