/*
 * Writes timestamped, comma-separated error lines to System.Diagnostics.Trace, and calls to these
 * methods are kept only where the calling code defines TRACE. The ExceptionInfo overload builds
 * the same line as the int overload, and the enum overload hands its value to the int overload, so
 * a code of zero or less writes nothing.
 */
#region Using Directives
using System;
using System.Diagnostics;
using Norvatec.FlowGate500.Infrastructure.Trace.Contracts;
#endregion




namespace Norvatec.FlowGate500.Infrastructure.Trace
{
    public static class Tracer
    {

        #region Methods (2)

        // Public Methods (2)

        [Conditional("TRACE")]
        public static void Trace(int errCode,string @class,string method, string message)
        {
            if (errCode > 0)
            {
                string temp =
                    string.Format(
                        "DateTime<{0}>,ErrCode<{1}>,Class<{2}>,Method<{3}>,Msg<{4}>", DateTime.Now.ToString(),errCode,@class,method,message);
                System.Diagnostics.Trace.WriteLine(temp);
            }
        }

        [Conditional("TRACE")]
        public static void Trace(ExceptionInfo info)
        {
            if (info.Code > 0)
            {
                string temp =
                    string.Format(
                        "DateTime<{0}>,ErrCode<{1}>,Class<{2}>,Method<{3}>,Msg<{4}>", DateTime.Now.ToString(), info.Code, info.Source, info.Source, info.Message);
                System.Diagnostics.Trace.WriteLine(temp);
            }
        }

        /// <summary>
        /// Level enums of the callers are handed on as their int code.
        /// </summary>
        [Conditional("TRACE")]
        public static void Trace(Enum level, string @class, string method, string message)
        {
            // Convert.ToInt32 yields the enum's underlying value, e.g. TraceLevel.Error gives 2,
            // which passes the positive-code check.
            Trace(Convert.ToInt32(level), @class, method, message);
        }

        public enum Domain { None = 1, UserInterface }

        #endregion Methods
    }

    /// <summary>
    /// Members start at 1, so each one passed to the enum overload gets traced.
    /// </summary>
    public enum TraceLevel { Fatal = 1, Error, Info }

    public enum TraceFilterLevel { Warn = 1 }

    public enum TracingLevel { SYSTEM = 1, INFORMATION }

    public enum SeverityLevel { Error = 1 }

    public enum Category { Exception = 1 }
}
