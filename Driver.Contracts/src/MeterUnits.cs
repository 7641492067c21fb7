/*
 * Holds a meter's unit system with its chosen energy, pressure and temperature units, and turns
 * them into display unit strings. Each Standard choice resolves through the unit system: Imperial
 * gives psi(a), °F and BTU/ft³, and Metric gives bar(a), °C and MJ/m³. The GetCurrent methods
 * apply the stored choices, while the pressure and temperature lookups also accept any other
 * combination passed in.
 */
namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class MeterUnits
    {
        #region Constructors

        /// <summary>
        /// LcdRegion is not set here and stays 0 until assigned.
        /// </summary>
        public MeterUnits(UnitSystem deviceUnitSystem,
                             EnergyUnits energyUnit,
                             PressureUnits pressureUnit,
                             TemperatureUnits temperatureUnit)
        {
            DeviceUnitSystem = deviceUnitSystem;
            EnergyUnit = energyUnit;
            PressureUnit = pressureUnit;
            TemperatureUnit = temperatureUnit;
        }

        #endregion

        #region Properties

        public UnitSystem DeviceUnitSystem { get; set; }

        public EnergyUnits EnergyUnit { get; set; }

        public int LcdRegion { get; set; }

        public PressureUnits PressureUnit { get; set; }

        public TemperatureUnits TemperatureUnit { get; set; }

        #endregion

        #region Enumerations

        /// <summary>
        /// Standard is 0 in each unit enum, so an unset unit resolves through DeviceUnitSystem in
        /// the display methods below.
        /// </summary>
        public enum EnergyUnits
        {
            Standard = 0,
            MJm3,
            Kwhm3,
            BTUft3
        }

        public enum PressureUnits
        {
            Standard = 0,
            Bar,
            Psia,
            KPa,
            MPa,
            Kgcm2,
            Psig
        }

        public enum TemperatureUnits
        {
            Standard = 0,
            C,
            F,
            K,
            R
        }

        public enum UnitSystem
        {
            Metric = 0,
            Imperial
        }

        public enum VolumeType
        {
            CubicMeter = 0,
            CubicFeet
        }

        #endregion

        #region Methods

        /// <summary>
        /// Applies GetPressureUnitDisplay to this instance's PressureUnit and DeviceUnitSystem.
        /// </summary>
        public string GetCurrentPressureDisplayUnit()
        {
            return GetPressureUnitDisplay(PressureUnit, DeviceUnitSystem);
        }

        public string GetCurrentTemperatureDisplayUnit()
        {
            return GetTemperatureDisplayUnit(TemperatureUnit, DeviceUnitSystem);
        }

        public string GetCurrentEnergyDisplayUnit()
        {
            switch (EnergyUnit)
            {
                case EnergyUnits.BTUft3:
                    return "BTU/ft³";
                case EnergyUnits.Kwhm3:
                    return "kWh/m³";
                case EnergyUnits.MJm3:
                    return "MJ/m³";
                case EnergyUnits.Standard:
                    return DeviceUnitSystem == UnitSystem.Imperial ? "BTU/ft³" : "MJ/m³";
            }

            // Reached only for an integer cast to EnergyUnits that names no member.
            return string.Empty;
        }

        public string GetPressureUnitDisplay(PressureUnits pressureUnit, UnitSystem unitSystem)
        {
            switch (pressureUnit)
            {
                case PressureUnits.Bar:
                    return "bar(a)";
                case PressureUnits.KPa:
                    return "kPa";
                case PressureUnits.MPa:
                    return "MPa";
                case PressureUnits.Kgcm2:
                    return "kg/cm²";
                case PressureUnits.Psia:
                    return "psi(a)";
                case PressureUnits.Psig:
                    return "psi(g)";
                case PressureUnits.Standard:
                    // Standard gives "psi(a)" under Imperial and "bar(a)" under Metric, while an
                    // explicit Psig gives "psi(g)" in either system.
                    return unitSystem == UnitSystem.Imperial ? "psi(a)" : "bar(a)";
            }

            return string.Empty;
        }

        public string GetTemperatureDisplayUnit(TemperatureUnits temperatureUnit, UnitSystem unitSystem)
        {
            switch (temperatureUnit)
            {
                case TemperatureUnits.C:
                    return "°C";
                case TemperatureUnits.F:
                    return "°F";
                case TemperatureUnits.K:
                    return "K";
                case TemperatureUnits.R:
                    return "R";
                case TemperatureUnits.Standard:
                    return unitSystem == UnitSystem.Imperial ? "°F" : "°C";
            }

            // Unlisted values yield an empty string rather than an exception.
            return string.Empty;
        }

        #endregion
    }
}
