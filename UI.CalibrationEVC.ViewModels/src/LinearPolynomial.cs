/*
 * Linear calibration offset + factor·x, stored as the constant and linear terms of a five-term
 * polynomial.
 */
namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    // Linear polynomial
    public class LinearPolynomial : Polynomial5Terms, IPolynomial
    {
        public LinearPolynomial(float offset, float factor) : base(0, 0, offset, factor, 0)
        {
            Offset = offset;
            Factor = factor;
        }

        public float Factor { get; set; }
        public float Offset { get; set; }

        /// <summary>
        /// Because the class lists IPolynomial again, interface calls reach this method instead of
        /// the base one, so x = 0 yields the offset rather than NaN.
        /// </summary>
        public double F(double x)
        {
            var result = c2 + (c3 * x);
            return result;
        }

        public void Recalibrate(LinearPolynomial previousPolynomial)
        {
            // Composes the two corrections: a previous factor 2 and offset 1, followed by this
            // factor 3 and offset 0.5, gives factor 6 and offset 3.5.
            var updatedFactor = previousPolynomial.Factor * Factor;
            var updatedOffset = previousPolynomial.Offset * Factor + Offset;

            Factor = updatedFactor;
            Offset = updatedOffset;
        }
    }
}
