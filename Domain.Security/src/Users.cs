using System.ComponentModel;

namespace Norvatec.FlowGate500.Domain.Security
{
    /// <summary>
    /// User levels of the meter; the value is the user id written at login. The second name of a
    /// level is the one the meter access layer uses. Bits 0 to 3 of REG_ENABLE_USER enable
    /// Maintenance, ServiceTechnician, NORVATECMaintenance and Calibration. The description is
    /// the login dialog's text key of the level (on both names, as either may be shown).
    /// </summary>
    public enum Users
    {
        [Description("UsersGuest")]
        Display = 0,
        [Description("UsersGuest")]
        FERRARIS = Display,
        [Description("UsersUser1")]
        Operator = 1,
        [Description("UsersUser1")]
        USER = Operator,
        [Description("UsersUser2")]
        Maintenance = 2,
        [Description("UsersUser2")]
        METROLOGIE = Maintenance,
        [Description("UsersUser3")]
        ServiceTechnician = 3,
        [Description("UsersUser3")]
        OEM = ServiceTechnician,
        [Description("UsersAuthorizedUser1")]
        AnyOwner = 4,
        [Description("UsersAuthorizedUser1")]
        ADMIN = AnyOwner,
        [Description("UsersAuthorizedUser2")]
        NORVATECMaintenance = 5,
        [Description("UsersAuthorizedUser2")]
        WIRELESS = NORVATECMaintenance,
        [Description("UsersAuthorizedUser3")]
        Calibration = 6,
        [Description("UsersAuthorizedUser3")]
        USB = Calibration,
        [Description("UsersFactory")]
        NXT_TMS = 7,
        [Description("UsersService")]
        SERVICE = 8
    }
}
