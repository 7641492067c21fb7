/*
 * Lists the adjustment methods; every member except Undefined carries a Description attribute
 * whose string differs per member.
 */
using System.ComponentModel;

namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
	public enum AdjustmentMethod
	{
		/// <summary>
		/// Undefined is first, so it takes value 0, the default.
		/// </summary>
		Undefined,
		[Description("AdjustMethodPolynomial5Terms")]Polynomial5Terms,
		[Description("AdjustMethodPolynomial3Terms")]Polynomial3Terms,
		[Description("AdjustMethodPolynomialConstant")]PolynomialConstant,
		[Description("AdjustMethodPolynomial4Terms")]Polynomial4Terms,
		[Description("AdjustMethodManually")]Manually
	}
}
