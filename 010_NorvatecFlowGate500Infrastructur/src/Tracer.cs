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
            // Codes of zero or below write nothing; only positive codes reach the trace output.
            if (errCode > 0)
            {
                // DateTime.Now.ToString() uses local time and the current culture's format.
                string temp =
                    string.Format(
                        "DateTime<{0}>,ErrCode<{1}>,Class<{2}>,Method<{3}>,Msg<{4}>", DateTime.Now.ToString(),errCode,@class,method,message);
                System.Diagnostics.Trace.WriteLine(temp);
            }
        }

        /// <summary>
        /// Calls to this overload are dropped at compile time unless the calling assembly defines
        /// TRACE, so the Code property is then never read.
        /// </summary>
        [Conditional("TRACE")]
        public static void Trace(ExceptionInfo info)
        {
            // info must not be null; its Code property is read unguarded.
            if (info.Code > 0)
            {
                string temp =
                    string.Format(
                        "DateTime<{0}>,ErrCode<{1}>,Class<{2}>,Method<{3}>,Msg<{4}>", DateTime.Now.ToString(), info.Code, info.Source, info.Source, info.Message);
                System.Diagnostics.Trace.WriteLine(temp);
            }
        }

       
        #endregion Methods
    }
}
