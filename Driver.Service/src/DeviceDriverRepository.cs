#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Norvatec.FlowGate500.Driver.Contracts;
#endregion

namespace Norvatec.FlowGate500.Driver.Service
{
    /// <summary>
    /// Read-only collection for drivers.
    /// </summary>
    public class DeviceDriverRepository : IReadonlyDeviceDriverRepository
    {       
        #region Member
        private IList<IDeviceDriver> driverCollection;
        #endregion

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDriverRepository"/> class.
        /// </summary>
        /// <param name="loader">
        /// The loader.
        /// </param>
        public DeviceDriverRepository(IDriverLoader loader)
        {
            this.driverCollection = new List<IDeviceDriver>();

            // Enumerating the loader here runs its deferred file reading, so directory and
            // driver-file errors surface from this constructor. The copy keeps later lookups from
            // reading the files again.
            foreach (var driverElement in loader.Load())
            {
                this.driverCollection.Add(driverElement);
            }

            // The wrapper is a view over the same list, so callers cannot add or remove drivers
            // through it.
            this.DriverCollection = new ReadOnlyCollection<IDeviceDriver>(this.driverCollection);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Driver collection.
        /// </summary>
        public ReadOnlyCollection<IDeviceDriver> DriverCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Repository has driver any driver?
        /// </summary>
        public bool IsEmpty
        {
            // Reads the backing list, which always has the same count as DriverCollection.
            get { return this.driverCollection.Count == 0; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get the first driver with a specific name
        /// </summary>
        /// <param name="name">The driver name</param>
        /// <returns>The driver or null, if not fount</returns>
        public IDeviceDriver GetFirstByName(string name)
        {
            IDeviceDriver result = null;

            if (!IsEmpty)
            {
                // String == is an ordinal, case-sensitive match. With duplicate names, the first
                // loaded driver wins.
                result = DriverCollection.Where(driver => driver.Name == name).FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Get the driver with latest version
        /// </summary>
        /// <param name="name">The driver name</param>
        /// <returns>The driver or null, if not found.</returns>
        public IDeviceDriver GetLatestVersion(string name)
        {
            IDeviceDriver result = null;

            if (!IsEmpty)
            {
                // The highest Version among drivers with this name is recomputed for each
                // candidate. If the name is unknown, Max over an empty sequence of a reference
                // type yields null and nothing matches, so the result stays null.
                result = DriverCollection.Where(
                    driver => driver.Name == name &&
                              driver.Version ==
                              DriverCollection.Where(drv => drv.Name == name).Select(drv => drv.Version).Max())
                                         .FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Get the driver with the specific version and name.
        /// </summary>
        /// <param name="name">The driver name.</param>
        /// <param name="version">The version.</param>
        /// <returns>The driver or null, if not found.</returns>
        public IDeviceDriver GetSpecific(string name, Version version)
        {
            IDeviceDriver result = null;

            if (!IsEmpty)
            {
                // Version's == compares by value, so a separately built Version such as 1.2 finds
                // a driver loaded as 1.2.
                result = DriverCollection.FirstOrDefault(driver => driver.Name == name && driver.Version == version);
            }

            return result;
        }
        #endregion
    }
}
