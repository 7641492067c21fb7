/*
 * Evaluates c0/x² + c1/x + c2 + c3·x + c4·x² and returns NaN at x = 0, where the inverse terms are
 * undefined. Subclasses can read c2 and c3.
 */
using System;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    // Polynomial with 5 terms
    public class Polynomial5Terms : IPolynomial
    {
        private readonly float c0;
        private readonly float c1;
        protected readonly float c2;
        protected readonly float c3;
        private readonly float c4;

        public Polynomial5Terms(float c0, float c1, float c2, float c3, float c4)
        {
            this.c0 = c0;
            this.c1 = c1;
            this.c2 = c2;
            this.c3 = c3;
            this.c4 = c4;
        }

        public double F(double x)
        {
            double result;
            // Double.Epsilon is the smallest positive double, so this test matches only an exact
            // zero, and a tiny nonzero x still goes through the divisions.
            if (Math.Abs(x - 0.0) < Double.Epsilon)
            {
                result = double.NaN;
            }
            else
            {
                result = (c0 / (x * x) + c1 / x + c2 + c3 * x + c4 * x * x);
            }
            return result;
        }
    }
}
