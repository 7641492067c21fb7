namespace Norvatec.FlowGate500.Domain.Security
{
    /// <summary>
    /// User levels of the meter; the value is the user id written at login. The second name of a
    /// level is the one the meter access layer uses. Bits 0 to 3 of REG_ENABLE_USER enable
    /// Maintenance, ServiceTechnician, NORVATECMaintenance and Calibration.
    /// </summary>
    public enum Users
    {
        Display = 0,
        FERRARIS = Display,
        Operator = 1,
        USER = Operator,
        Maintenance = 2,
        METROLOGIE = Maintenance,
        ServiceTechnician = 3,
        OEM = ServiceTechnician,
        AnyOwner = 4,
        ADMIN = AnyOwner,
        NORVATECMaintenance = 5,
        WIRELESS = NORVATECMaintenance,
        Calibration = 6,
        USB = Calibration,
        NXT_TMS = 7,
        SERVICE = 8
    }
}
