/*
 * Maps each user level to a fixed array of roles. Of reads a level's roles from that table, and
 * IsAccessGranted uses Of to check whether a level holds any role from a given set. The table is
 * only read, never changed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Norvatec.FlowGate500.Domain.Security
{
    /// <summary>
    /// The roles each user level holds; a user story is shown to a user holding one of the roles
    /// it grants access to.
    /// </summary>
    public static class UserRoles
    {
        /// <summary>
        /// Alias names such as USER share the value of their level, so they find the same entry;
        /// adding an alias as a second key would throw a duplicate-key exception when the class is
        /// initialized. Every entry contains Everybody.
        /// </summary>
        private static readonly Dictionary<Users, UserRole[]> Roles = new Dictionary<Users, UserRole[]>
        {
            { Users.Display, new[] { UserRole.Everybody, UserRole.ProductionViewer } },
            { Users.Operator, new[] { UserRole.Everybody, UserRole.ProductionUser, UserRole.Operator, UserRole.Meterpersonal, UserRole.Customer } },
            { Users.Maintenance, new[] { UserRole.Everybody, UserRole.MaintenanceViewer, UserRole.Maintenance, UserRole.Meterpersonal, UserRole.OperatorComAccess, UserRole.Customer, UserRole.AdvancedOperator } },
            { Users.ServiceTechnician, new[] { UserRole.Everybody, UserRole.MaintenanceUser, UserRole.Maintenance, UserRole.MeterTechnician, UserRole.Customer, UserRole.AdvancedOperator, UserRole.ServiceLevel2 } },
            { Users.AnyOwner, new[] { UserRole.Everybody, UserRole.Owner, UserRole.Manager, UserRole.Administrator, UserRole.Customer, UserRole.ExpertUser } },
            { Users.NORVATECMaintenance, new[] { UserRole.Everybody, UserRole.Owner, UserRole.Manager, UserRole.Norvatec, UserRole.Manufacturer, UserRole.Expert, UserRole.ServiceLevel3 } },
            { Users.Calibration, new[] { UserRole.Everybody, UserRole.Owner, UserRole.Calibrator, UserRole.Expert, UserRole.MeterTechnician } },
            { Users.NXT_TMS, new[] { UserRole.Everybody, UserRole.Service, UserRole.Manufacturer, UserRole.ManufacturerDeviceService, UserRole.Norvatec, UserRole.Expert } },
            { Users.SERVICE, new[] { UserRole.Everybody, UserRole.Service, UserRole.ServiceLevel2, UserRole.ServiceLevel3, UserRole.Administrator, UserRole.Expert, UserRole.Norvatec } }
        };

        public static IEnumerable<UserRole> Of(Users user)
        {
            // An int cast to Users that has no entry, such as 9, throws KeyNotFoundException.
            return Roles[user];
        }

        /// <summary>
        /// True if no roles are given (access for everybody) or the user holds one of them.
        /// </summary>
        public static bool IsAccessGranted(IEnumerable<UserRole> grantedRoles, Users user)
        {
            // Either a null or an empty set grants access. For example, the set { Calibrator }
            // grants Calibration but not Operator, and a set containing Everybody grants every
            // listed level.
            return grantedRoles == null || !grantedRoles.Any() || Of(user).Any(grantedRoles.Contains);
        }
    }
}
