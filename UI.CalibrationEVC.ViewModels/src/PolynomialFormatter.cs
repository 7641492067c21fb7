/*
 * Builds display strings for calibration polynomials. Each coefficient gets an explicit sign and
 * is joined to its variable suffix. The five terms are concatenated in the order Q², Q, constant,
 * /Q, /Q², with no separators.
 */
using System;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
    public static class PolynomialFormatter
    {
        public static string FormatCCPolynomial(float cc0, float cc1, float cc2, float cc3, float cc4)
        {
            var result = "";
            result += FormatTerm(cc0, "Q²");
            result += FormatTerm(cc1, "Q");
            result += FormatTerm(cc2, "");
            result += FormatTerm(cc3, "/Q");
            result += FormatTerm(cc4, "/Q²");
            return result;
        }

        public static string FormatCoefficient(float coefficient)
        {
            string result = null;

            bool isZero = Math.Abs(coefficient - 0.0f) < Single.Epsilon;
            // Nonzero magnitudes below 0.0001 switch to scientific notation, so 0.00005 is shown
            // as +5.0E-5.
            bool isScientificNotationRequired = (!(isZero) && Math.Abs(coefficient) < 0.0001);

            if (isZero) // coefficient is 0.0
            {
                // The third section of the format applies to zero and renders it as +0.
                result = String.Format("{0:+0;-0;+0}", coefficient);
            }
            else if (isScientificNotationRequired)
            {
                // coefficient is very close to 0 and needs scientific notation
                if (coefficient > 0.0f)
                {
                    result = String.Format("+{0:0.0E0}", coefficient);
                }
                else
                {
                    // A negative value already carries its minus sign, so no prefix is added.
                    result = String.Format("{0:0.0E0}", coefficient);
                }
            }
            else
            {
                // all other cases are formatted to 4 digits after decimal point
                result = String.Format("{0:+0.0000;-0.0000}", coefficient);
            }


            return result;
        }

        public static string FormatTerm(float coefficient, String variable)
        {
            // A coefficient of 1.5 with the variable "Q" gives +1.5000Q.
            var result = FormatCoefficient(coefficient) + variable;
            return result;
        }
    }
}
