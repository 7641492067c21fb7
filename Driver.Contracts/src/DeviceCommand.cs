/*
 * Enumerates the commands that IDeviceDriver.Execute accepts. They cover mode changes, parameter
 * and counter resets, log clears, boot loader and UART control, register, bit and archive
 * operations, signal reads and service actions. Values are implicit and count up from 0 in
 * declaration order.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public enum DeviceCommand
        : int
    {
        ChangeToMaintenanceMode,
        ChangeToOperationMode,
        ResStartDevice,
        ResetParametersAll,
        ResetParametersMeas,
        ResetParametersUser,
        ResetParametersAdjust,
        ResetParametersId,
        CounterResetAll,
        CounterResetError,

        Log1Clear,
        Log2Clear,
        Log3Clear,
        Log4Clear,
        Log5Clear,
        Log6Clear,
        LogClearAll,

        StartBootLoader,

        Uart0MasterEnable,
        Uart1MasterEnable,

        SetCalibrationMode,
        ResetCalibrationMode,

        AppDownloadFixRegisterCollection,
        AppDownloadSelectedRegisterCollection,

        AppReadSingleRegister,
        AppWriteSingleRegister,
        AppWriteValueList,

        AppRegisterSetBit,
        AppRegisterClearBit,
        AppRegisterGetBit,

        AppGetAllArchivOverView,
        AppDownloadTranslatedArchiv,
        AppGetArchivInfo,
        AppDownloadArchiv,

        AppReadUltraSonicSignal,
        StartLcdTest,
        ChangeBattery1,
        ChangeBattery2,
        ResetSummaryStatus,

        /// <summary>
        /// None comes last, so its value is 39, not 0. As a result, default(DeviceCommand) is
        /// ChangeToMaintenanceMode, and adding a member anywhere before None changes its number.
        /// </summary>
        None
    }
}
