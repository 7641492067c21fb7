/*
 * Event data for one driver action: the driver's name, version and type, the action taken, its
 * result and a parameter sequence.
 */
#region Imports

using System;
using System.Collections.Generic;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class OnDriverEventArgs
        : EventArgs
    {
        #region Constructors

        public OnDriverEventArgs(string name, Version version, DriverType type, EventActions eventAction, EventActionResults eventActionResult, IEnumerable<object> @params)
        {
            Name = name;
            Version = version;
            Type = type;
            // Stores the caller's sequence itself, so a lazily evaluated sequence is only
            // enumerated when a handler reads Params.
            Params = @params;
            EventAction = eventAction;
            EventActionResult = eventActionResult;
        }

        /// <summary>
        /// For events without a known name or version; both are set to null.
        /// </summary>
        public OnDriverEventArgs(DriverType type, EventActions eventAction, EventActionResults eventActionResult, IEnumerable<object> @params)
            : this(null, null, type, eventAction, eventActionResult, @params)
        {
        }

        #endregion

        #region Properties

        public EventActions EventAction { get; set; }

        public EventActionResults EventActionResult { get; set; }

        public string Name { get; set; }

        public IEnumerable<object> Params { get; set; }

        public DriverType Type { get; set; }

        public Version Version { get; set; }

        #endregion
    }
}
