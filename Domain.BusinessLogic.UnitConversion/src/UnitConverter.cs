using System;
using System.Collections.Generic;
using System.Globalization;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion
{
    /// <summary>
    /// Converts values between the device units and display units of the meter: length, volume,
    /// flow, velocity, pressure, temperature, energy, molar fraction and pulse factors. Gauge
    /// pressure (psi(g)) is taken relative to the pressure offset in bar.
    /// </summary>
    public class UnitConverter
    {
        private const double CubicFeet = 0.028316846592;
        private const double Psi = 0.0689475729;

        /// <summary>
        /// Unit, its quantity and its factor to the quantity's base unit.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, double>> Units = new Dictionary<string, KeyValuePair<string, double>>
        {
            { "m", Unit("length", 1) }, { "in", Unit("length", 0.0254) },
            { "m³", Unit("volume", 1) }, { "ft³", Unit("volume", CubicFeet) },
            { "m³/h", Unit("flow", 1) }, { "ft³/h", Unit("flow", CubicFeet) },
            { "m/s", Unit("velocity", 1) }, { "ft/s", Unit("velocity", 0.3048) },
            { "bar(a)", Unit("pressure", 1) }, { "psi(a)", Unit("pressure", Psi) }, { "kPa", Unit("pressure", 0.01) },
            { "MPa", Unit("pressure", 10) }, { "kg/cm²", Unit("pressure", 0.980665) }, { "psi(g)", Unit("pressure", Psi) },
            { "°C", Unit("temperature", 1) }, { "°F", Unit("temperature", 1) }, { "K", Unit("temperature", 1) }, { "R", Unit("temperature", 1) },
            { "MJ/m³", Unit("energy", 1) }, { "kWh/m³", Unit("energy", 3.6) }, { "BTU/ft³", Unit("energy", 0.0372589) },
            { "Mol/Mol", Unit("fraction", 1) }, { "Mol%", Unit("fraction", 0.01) },
            { "Imp/Unit", Unit("pulses", 1) }, { "Imp/m³", Unit("pulses", 1) }, { "Imp/ft³", Unit("pulses", 1 / CubicFeet) },
            { "Unit/Cnt", Unit("countvolume", 1) }, { "m³/Cnt", Unit("countvolume", 1) }, { "ft³/Cnt", Unit("countvolume", CubicFeet) }
        };

        private readonly double pressureOffset;

        public UnitConverter() : this(0m)
        {
        }

        public UnitConverter(decimal pressureOffset)
        {
            this.pressureOffset = (double)pressureOffset;
        }

        /// <summary>
        /// Converts value from one unit to another. converted is null where the value is no number
        /// or the units are unknown or of different quantities. With keepValueType the result has
        /// the type of the given value.
        /// </summary>
        public bool ConvertValueByUnit(object value, string fromUnit, out object converted, string toUnit, bool keepValueType = true)
        {
            converted = null;
            double number;
            if (value == null || fromUnit == null || toUnit == null || !Units.ContainsKey(fromUnit) || !Units.ContainsKey(toUnit)
                || Units[fromUnit].Key != Units[toUnit].Key
                || !double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }

            double result = FromBase(ToBase(number, fromUnit), toUnit);
            converted = keepValueType && !(value is string) ? Convert.ChangeType(result, value.GetType(), CultureInfo.InvariantCulture) : result;
            return true;
        }

        /// <summary>
        /// The caption of a known unit, null for an unknown one.
        /// </summary>
        public string GetLocalizedUnitCaption(string unit)
        {
            return unit != null && Units.ContainsKey(unit) ? unit : null;
        }

        private static KeyValuePair<string, double> Unit(string quantity, double factor)
        {
            return new KeyValuePair<string, double>(quantity, factor);
        }

        private double ToBase(double value, string unit)
        {
            switch (unit)
            {
                case "°F":
                    return (value - 32) * 5 / 9;
                case "K":
                    return value - 273.15;
                case "R":
                    return (value * 5 / 9) - 273.15;
                case "psi(g)":
                    return (value * Psi) + this.pressureOffset;
                default:
                    return value * Units[unit].Value;
            }
        }

        private double FromBase(double value, string unit)
        {
            switch (unit)
            {
                case "°F":
                    return (value * 9 / 5) + 32;
                case "K":
                    return value + 273.15;
                case "R":
                    return (value + 273.15) * 9 / 5;
                case "psi(g)":
                    return (value - this.pressureOffset) / Psi;
                default:
                    return value / Units[unit].Value;
            }
        }
    }
}
