namespace Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels
{
	/// <summary>
	/// Represents the actual status of the verification or the calibration.
	/// </summary>
	public enum CalibrationStatus
	{
		/// <summary>
		/// Values are explicit, so reordering members keeps their numbers.
		/// </summary>
		Verification = 0,
		Calibration = 1,
		OpenCalibrationReportFillIn = 2
	}

	/// <summary>
	/// Represents all possible results of the device data transmission.
	/// </summary>
	public enum TransmissionResult
	{
		Succeeded,
		Aborted,
		Failed,
		FailedWithInvalidParameters
	}

	public interface IPolynomial
	{
		/// <summary>
		/// Returns the curve's value at x.
		/// </summary>
		double F(double x);
	}

}
