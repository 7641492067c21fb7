using System;
using Norvatec.FlowGate500.Domain.Math;
using Xunit;

namespace FlowGate500.Tests
{
    public class DomainMathTests
    {
        // Points of y = 2x^2 - 3x + 5, arrays indexed from 1 as the fit expects.
        private static (float[] x, float[] y) Quadratic(int n)
        {
            float[] x = new float[n + 1], y = new float[n + 1];
            for (int i = 1; i <= n; i++) { x[i] = i; y[i] = 2 * i * i - 3 * i + 5; }
            return (x, y);
        }

        [Fact]
        public void Calculate_RecoversKnownPolynomialFromExactPoints()
        {
            var (x, y) = Quadratic(6);
            float[] coeff = { 0, 1, 1, 1 };
            var fit = new PolynomialCoefficients();
            Assert.Equal(-1, fit.LastMatheError);
            Assert.Equal(0, fit.Calculate(x, y, 6, coeff, 3, 1f, 0f));
            Assert.Equal(2.0, coeff[1], 3);
            Assert.Equal(-3.0, coeff[2], 3);
            Assert.Equal(5.0, coeff[3], 3);
        }

        [Fact]
        public void Calculate_ErrorPaths()
        {
            var (x, y) = Quadratic(6);
            // The codes come back also with ShowErrorMessages off, its default. No term flagged for fitting:
            Assert.Equal(2, new PolynomialCoefficients().Calculate(x, y, 6, new float[] { 0, 0, 0, 0 }, 3, 1f, 0f));
            // A calculation mode other than 0 computes no basis, the matrix is singular and the result not a number.
            float[] coeff = { 0, 1, 1 };
            Assert.Equal(1, new PolynomialCoefficients().Calculate(x, y, 6, coeff, 2, 1f, 0f, 1));
            Assert.True(float.IsNaN(coeff[1]));
            // Too many points or terms for the fixed tables.
            var (bx, by) = Quadratic(110);
            Assert.Throws<IndexOutOfRangeException>(() => new PolynomialCoefficients().Calculate(bx, by, 110, new float[] { 0, 1, 1 }, 2, 1f, 0f));
            Assert.Throws<IndexOutOfRangeException>(() => new PolynomialCoefficients().Calculate(x, y, 6, new float[11], 10, 1f, 0f));
        }

        [Fact]
        public void IsBitSet_TestsTheGivenBit()
        {
            Assert.True(BitHelper.IsBitSet((ushort)0x0005, 2));
            Assert.False(BitHelper.IsBitSet((ushort)0x0005, 1));
            Assert.True(BitHelper.IsBitSet(UInt64.MaxValue, 63));
            Assert.True(BitHelper.IsBitSet((short)-1, 15));
        }
    }
}
