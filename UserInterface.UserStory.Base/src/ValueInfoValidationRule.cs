/*
 * A WPF validation rule that accepts a value only if it lies strictly between optional lower and
 * upper bounds. Each bound is checked only when the input text is non-empty, the bound and its
 * ValueInfo.Value are set, and both the input and the bound parse as floating-point numbers in the
 * given culture; otherwise that side passes. The lower bound is tested first. On failure, the
 * error content is a fixed key string rather than display text.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public class ValueInfoValidationRule : ValidationRule
    {
        public ValueInfoInjector LowerBound { get; set; }

        public ValueInfoInjector UpperBound { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value != null && !string.IsNullOrEmpty(value.ToString()) && LowerBound != null)
            {
                if (LowerBound.ValueInfo != null && LowerBound.ValueInfo.Value != null)
                {
                    double checkValue;
                    double compareValue;

                    if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, cultureInfo, out checkValue) &&
                        double.TryParse(LowerBound.ValueInfo.Value.ToString(), System.Globalization.NumberStyles.Float, cultureInfo, out compareValue))
                    {
                        // Equality fails: with a lower bound of 10, an input of "10" returns the
                        // lower-bound error.
                        if (checkValue <= compareValue)
                        {
                            return new ValidationResult(false,
                                "VALIDATION_ERROR_LOWER_BOUND_RESTRICTION_VIOLATED");
                        }
                    }

                } 
            }

            if (value != null && !string.IsNullOrEmpty(value.ToString()) && UpperBound != null)
            {
                if (UpperBound.ValueInfo != null && UpperBound.ValueInfo.Value != null)
                {
                    double checkValue;
                    double compareValue;

                    if (double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, cultureInfo, out checkValue) &&
                        double.TryParse(UpperBound.ValueInfo.Value.ToString(), System.Globalization.NumberStyles.Float, cultureInfo, out compareValue))
                    {
                        // Equality fails here too: with an upper bound of 50, an input of "50" or
                        // "50.0" is rejected.
                        if (checkValue >= compareValue)
                        {
                            return new ValidationResult(false,
                                "VALIDATION_ERROR_UPPER_BOUND_RESTRICTION_VIOLATED");
                        }
                    }

                }
            }

            // This is also reached when the input does not parse as a number, so non-numeric text
            // passes this rule.
            return new ValidationResult(true, string.Empty);
        }
    }
}
