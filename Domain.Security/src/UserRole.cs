/*
 * Plain roles with implicit values 0 to 23 in declaration order, so inserting or reordering
 * members changes the numbers of every member after that point.
 */
namespace Norvatec.FlowGate500.Domain.Security
{
    /// <summary>
    /// Roles the user stories grant access to.
    /// </summary>
    public enum UserRole
    {
        Everybody,
        ProductionViewer,
        ProductionUser,
        MaintenanceViewer,
        MaintenanceUser,
        Owner,
        Operator,
        Manager,
        Maintenance,
        Service,
        Administrator,
        Manufacturer,
        MeterTechnician,
        Meterpersonal,
        OperatorComAccess,
        Expert,
        ExpertUser,
        Calibrator,
        AdvancedOperator,
        Customer,
        Norvatec,
        ServiceLevel2,
        ServiceLevel3,
        ManufacturerDeviceService
    }
}
