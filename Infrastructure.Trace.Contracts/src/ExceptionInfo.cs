using System;

namespace Norvatec.FlowGate500.Infrastructure.Trace.Contracts
{
	/// <summary>
	/// Exception type that will be sent to clients.
	/// </summary>
	public class ExceptionInfo: Exception
	{
		/// <summary>
		/// Defaults to zero unless set; not passed to the base Exception.
		/// </summary>
		public int Code { get; set; }
	}
}
