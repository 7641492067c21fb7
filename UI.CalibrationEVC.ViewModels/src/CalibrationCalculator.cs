using System;
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Domain.BusinessLogic.UnitConversion;
using Norvatec.FlowGate500.Domain.Math;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    /// <summary>
    /// The arithmetic of the pressure and temperature calibration, in float like the device.
    /// </summary>
    public static class CalibrationCalculator
    {
        private static readonly UnitConverter UnitConverter = new UnitConverter();

        /// <summary>
        /// The straight line reference = factor * measured + offset that fits the points best
        /// (least squares, the two-term fit of PolynomialCoefficients). The points must have a
        /// measurement and a reference value.
        /// </summary>
        public static LinearPolynomial GetLinearPolynomial(IEnumerable<CalibrationPoint> calibrationPoints)
        {
            List<CalibrationPoint> points = calibrationPoints.ToList();

            // The fit takes its arrays from index 1; index 0 stays unused.
            var measured = new float[points.Count + 1];
            var reference = new float[points.Count + 1];
            for (int i = 0; i < points.Count; i++)
            {
                measured[i + 1] = points[i].Measurement.Result;
                reference[i + 1] = points[i].ReferenceValue.GetValueOrDefault();
            }

            // Flags 1 fit both terms of y = a*x + b: coeff[1] is the factor, coeff[2] the offset.
            var coeff = new float[] { 0, 1, 1 };
            new PolynomialCoefficients().Calculate(measured, reference, points.Count, coeff, 2, 1F, 0F, 0);

            return new LinearPolynomial(coeff[2], coeff[1]);
        }

        /// <summary>
        /// The deviation of the measured value from the reference in percent of the reference.
        /// </summary>
        public static float DeviationInPercent(float measured, float reference)
        {
            return (measured - reference) / reference * 100F;
        }

        /// <summary>
        /// A temperature in Kelvin; a value in an unknown unit is returned as it is.
        /// </summary>
        public static float ConvertTemperatureValueToKelvin(float value, string unit)
        {
            object converted;
            return UnitConverter.ConvertValueByUnit(value, unit, out converted, "K") ? Convert.ToSingle(converted) : value;
        }
    }
}
