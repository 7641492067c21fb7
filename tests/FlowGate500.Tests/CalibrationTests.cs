using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Norvatec.FlowGate500.Domain.Math;
using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
using Xunit;

namespace FlowGate500.Tests
{
    public class CalibrationTests
    {
        private static readonly float[] Flows = { 10, 20, 40, 80, 150, 300, 600, 1000 };

        // The fit as the flow calibration runs it: deviation in percent over the flow, flags and
        // term count of the method, then the coefficients into A-2 .. A2 (CC_USER_0 .. 4).
        private static Polynomial5Terms FitFlowMethod(float[] flags, int coeffNum, Func<double, double> deviation)
        {
            float[] q = new float[Flows.Length + 1], dev = new float[Flows.Length + 1];
            for (int i = 0; i < Flows.Length; i++)
            {
                q[i + 1] = Flows[i];
                dev[i + 1] = (float)deviation(Flows[i]);
            }

            Assert.Equal(0, new PolynomialCoefficients().Calculate(q, dev, Flows.Length, flags, coeffNum, 1e-4F, 0.0F, 0));
            return new Polynomial5Terms(flags[5], flags[4], flags[3], flags[2], flags[1]);
        }

        [Fact]
        public void FlowFit_RecoversTheCoefficientsOfThe5TermAnd3TermMethods()
        {
            Func<double, double> five = q => 1e-5 * q * q - 0.004 * q + 0.3 + 8 / q - 40 / (q * q);
            Polynomial5Terms fit5 = FitFlowMethod(new float[] { 0, 1, 1, 1, 1, 1 }, 5, five);

            // The 3-term method fits q, the constant and 1/q; q² and 1/q² stay 0.
            Func<double, double> three = q => -0.002 * q + 0.5 + 12 / q;
            float[] flags3 = { 0, 0, 1, 1, 1, 0 };
            Polynomial5Terms fit3 = FitFlowMethod(flags3, 4, three);
            Assert.Equal(0F, flags3[1]);
            Assert.Equal(-0.002, flags3[2], 4);
            Assert.Equal(0.5, flags3[3], 3);
            Assert.Equal(12.0, flags3[4], 2);
            Assert.Equal(0F, flags3[5]);

            foreach (float q in new float[] { 15, 100, 500, 900 })
            {
                Assert.Equal(five(q), fit5.F(q), 2);
                Assert.Equal(three(q), fit3.F(q), 3);
            }
        }

        [Fact]
        public void PolynomialFormatter_WritesEachTermWithItsSign()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("+0", PolynomialFormatter.FormatCoefficient(0F));
                Assert.Equal("+1.5000", PolynomialFormatter.FormatCoefficient(1.5F));
                Assert.Equal("-5.0E-5", PolynomialFormatter.FormatCoefficient(-0.00005F));
                // Order Q², Q, constant, /Q, /Q²; a zero term must not run into the number before it.
                Assert.Equal("+0Q²+0.5000Q+1.0000+0/Q-2.0000/Q²",
                             PolynomialFormatter.FormatCCPolynomial(0F, 0.5F, 1F, 0F, -2F));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Polynomials_EvaluateAndRecalibrate()
        {
            // c0/x² + c1/x + c2 + c3·x + c4·x²
            Assert.Equal(4.0 / 4 + 3.0 / 2 + 2 + 1 * 2 + 0.5 * 4, new Polynomial5Terms(4, 3, 2, 1, 0.5F).F(2), 6);
            Assert.True(double.IsNaN(new Polynomial5Terms(1, 1, 1, 1, 1).F(0)));

            // The device trim x·2 + 1 followed by the new line y·3 + 4 is the one line x·6 + 7.
            var inDevice = new LinearPolynomial(1, 2);
            var correction = new LinearPolynomial(4, 3);
            Assert.Equal(3 * 2.0 + 4, correction.F(2), 6);
            // Also as an IPolynomial, where the line gives its offset at 0.
            Assert.Equal(4.0, ((IPolynomial)correction).F(0), 6);
            correction.Recalibrate(inDevice);
            Assert.Equal(6F, correction.Factor);
            Assert.Equal(7F, correction.Offset);
            Assert.Equal(3 * inDevice.F(5) + 4, correction.Factor * 5 + correction.Offset, 5);
        }

        [Fact]
        public void PointsTable_IsCalculatedOnlyWhenCompleteAndSortsTheLowestFlowFirst()
        {
            var table = new PointsTable(PointsTable.PointTableType.Calibration, 3, 3, 10F, 1000F, false);
            table.Initializing();
            float[] flows = { 500, 20, 100 };
            for (int i = 0; i < 2; i++)
            {
                table.Rows[i][table.ColumnNameQact] = flows[i];
                table.Rows[i][table.ColumnNameDeviation] = 1F;
            }

            Assert.False(table.ValidateCalibrationPoints());
            table.Rows[2][table.ColumnNameQact] = flows[2];
            table.Rows[2][table.ColumnNameDeviation] = 1F;
            Assert.True(table.ValidateCalibrationPoints());

            // The virtual Qmin point and the verification take the first row as the lowest flow.
            table.AutoSort = true;
            table.SortPointRows();
            Assert.Equal(new object[] { 20F, 100F, 500F }, table.Rows.Cast<DataRow>().Select(row => row[table.ColumnNameQact]));
            Assert.Equal(3, table.Copy().Rows.Count);

            // A flow outside Qmin .. Qmax or an empty row makes the table unusable.
            table.AddPointRow(2, true);
            Assert.False(table.ValidateCalibrationPoints());
            table.DeletePointRow(3);
            table.Rows[2][table.ColumnNameQact] = 1500F;
            Assert.False(table.ValidateCalibrationPoints());
        }

        private static CalibrationPoint Recorded(float reference, params float[] records)
        {
            var measurement = new Measurement();
            foreach (float record in records)
            {
                measurement.AttachRecord(record);
            }

            return new CalibrationPoint { Measurement = measurement, ReferenceValue = reference };
        }

        [Fact]
        public void SensorAdjustment_FitsTheLineFromMeasuredToReference()
        {
            // Two points give the line through them: measured 2 -> 2.1, measured 10 -> 10.5.
            LinearPolynomial two = CalibrationCalculator.GetLinearPolynomial(new[] { Recorded(2.1F, 1.9F, 2.1F), Recorded(10.5F, 10F) });
            Assert.Equal(1.05, two.Factor, 4);
            Assert.Equal(0.0, two.Offset, 4);

            // More points: the least squares line; the scatter cancels out, a line through the end
            // points would give the offset 0.31.
            LinearPolynomial three = CalibrationCalculator.GetLinearPolynomial(new[]
            {
                Recorded(0.98F * 5 + 0.3F + 0.01F, 5F),
                Recorded(0.98F * 10 + 0.3F - 0.02F, 10F),
                Recorded(0.98F * 15 + 0.3F + 0.01F, 15F)
            });
            Assert.Equal(0.98, three.Factor, 3);
            Assert.Equal(0.3, three.Offset, 3);

            Assert.Equal(2.0, CalibrationCalculator.DeviationInPercent(102F, 100F), 4);
            Assert.Equal(293.15, CalibrationCalculator.ConvertTemperatureValueToKelvin(20F, "°C"), 3);
        }
    }
}
