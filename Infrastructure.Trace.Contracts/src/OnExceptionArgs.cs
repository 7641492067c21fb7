using System;

namespace Norvatec.FlowGate500.Infrastructure.Trace.Contracts
{
	/// <summary>
	/// OnExceptionTriggered event handler's argument
	/// </summary>
	public class OnExceptionArgs : EventArgs
	{
		/// <summary>
		/// Settable after construction and not validated, so handlers may receive null.
		/// </summary>
		public string Message { get; set; }
	}
}
