using System.Reflection;
using System.Resources;
using Norvatec.FlowGate500.Infrastructure.Trace;

namespace Norvatec.FlowGate500.Domain.Frontend.I18n
{
    /// <summary>
    ///     Class allowing to read from embedded ressource files
    /// </summary>
    public class ExtendedResourceManager : ResourceManager
    {
        #region Enums

        /// <summary>
        ///     Enum indicating the possible errors occuring with resource handling.
        /// </summary>
        public enum ResourceManagerErrors
        {
            /// <summary>
            ///     Requested string is not defined
            /// </summary>
            StringNotDefined,

            /// <summary>
            ///     The resource manager has not been found
            /// </summary>
            ResourseManagerNotFound,

            /// <summary>
            ///     The ressource itself has not been found
            /// </summary>
            ResourseNotFound
        }

        #endregion

        #region Private members

        /// <summary>
        /// Prefix for resource base names built by the two-argument constructor; it already ends
        /// with a dot, so the assembly name follows directly.
        /// </summary>
        private const string DefaulNameSpaceBase = "Norvatec.FlowGate500.";

        private ResourceManager _resMngr = null;
        
        #endregion

        #region Constructor

        /// <summary>
        ///     Creates a resource manager for the given assembly and resource file
        /// </summary>
        public ExtendedResourceManager(Assembly assembly, string resxFileName)
        {
            // The wrapped manager is created here; every lookup below goes through it, not through
            // the base ResourceManager state.
            GetResourceManager(assembly, resxFileName);
        }

        public ExtendedResourceManager(Assembly assembly, string defaulnamespacebase, string resxFileName)
        {
            
            // The namespace base given here must not end with a dot, because one is inserted
            // between it and the assembly name.
            GetResourceManager(assembly, defaulnamespacebase, resxFileName);
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Retrieves the value of the object with the specified name.
        /// </summary>
        /// <param name="name">The name of the resource to retrieve</param>
        /// <returns>
        ///     The value of the resource localized for the current culture, or an empty string if name
        ///     is not found.
        /// </returns>
        public override object GetObject(string name)
        {
            object str1 = null;

            try
            {
                // A missing resource file surfaces here as an exception on first lookup, not at
                // construction, so it is caught and traced per call.
                str1 = _resMngr.GetObject(name);
            }
            catch (System.Exception ex)
            {
                Tracer.Trace(TraceLevel.Info, "ExtendedResourceManager", "GetString (" + name + ")", ex.Message);
            }

            // Callers always get a non-null object: a missing name or a failed lookup both yield
            // an empty string.
            return str1 ?? string.Empty;
        }

        /// <summary>
        ///     Retrieves the value of the string with the specified name.
        /// </summary>
        /// <param name="name">The name of the resource to retrieve</param>
        /// <returns>
        ///     The value of the resource localized for the current culture, or an empty string if name
        ///     is not found.
        /// </returns>
        public override string GetString(string name)
        {
            string result = "";

            try
            {
                result = _resMngr.GetString(name);
            }
            catch (System.Exception ex)
            {
                // Tracing is guarded as well so that a failing tracer can never turn a missing
                // text into an exception in the UI.
                try
                {
                    Tracer.Trace(TraceLevel.Info, "ExtendedResourceManager", "GetString (" + name + ")", ex.Message);
                }
                catch (System.Exception) { return result; }
            }
            // GetString returns null for an unknown name; this maps it to an empty string, the
            // same result as a failed lookup.
            return result ?? string.Empty;
        }
        #endregion

        #region Private stuff
       
        private void GetResourceManager(Assembly assembly, string resxFileName)
        {
            // Keeps only the simple assembly name before the first comma or brace, e.g. "Foo.Bar,
            // Version=..." gives "Foo.Bar".
            string assemblyName = assembly.FullName.Split(new char[] { '{', ',' })[0];
            // Base name example: assembly "Domain.Frontend" and file "Texts" give
            // "Norvatec.FlowGate500.Domain.Frontend.Texts".
            _resMngr = new ResourceManager(DefaulNameSpaceBase + assemblyName + "." + resxFileName, assembly);
            // A constructor call never yields null, so this branch does not run; missing resources
            // show up later in GetObject or GetString.
            if (_resMngr == null)
            {
                Tracer.Trace(TraceLevel.Fatal, "ExtendedResourceManager", "GetResourceManager", "Resource not Found");
            }
        }
        private void GetResourceManager(Assembly assembly, string defaulnamespacebase, string resxFileName)
        {
            string assemblyName = assembly.FullName.Split(new char[] { '{', ',' })[0];
            // Base name example: base "Acme", assembly "Gui" and file "Texts" give
            // "Acme.Gui.Texts".
            _resMngr = new ResourceManager(defaulnamespacebase + "." + assemblyName + "." + resxFileName, assembly);
            if (_resMngr == null)
            {
                Tracer.Trace(TraceLevel.Fatal, "ExtendedResourceManager", "GetResourceManager", "Resource not Found");
            }
        }
        #endregion
    }
}
