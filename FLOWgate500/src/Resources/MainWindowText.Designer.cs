namespace Norvatec.FlowGate500.FLOWgate500.Resources {
    /// <summary>
    ///   Strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MainWindowText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MainWindowText() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Norvatec.FlowGate500.FLOWgate500.Resources.MainWindowText", typeof(MainWindowText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string DialogButtonCancelDisconnect {
            get {
                return ResourceManager.GetString("DialogButtonCancelDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;Cancel&apos;........:.
        /// </summary>
        public static string DialogButtonConnectionErrorCancel {
            get {
                return ResourceManager.GetString("DialogButtonConnectionErrorCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;Reconnect&apos;......:.
        /// </summary>
        public static string DialogButtonConnectionErrorReconnect {
            get {
                return ResourceManager.GetString("DialogButtonConnectionErrorReconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnect.
        /// </summary>
        public static string DialogButtonDisconnectAnyway {
            get {
                return ResourceManager.GetString("DialogButtonDisconnectAnyway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection error.
        ///Do you want to reconnect?.
        /// </summary>
        public static string DialogMessageConnectionError {
            get {
                return ResourceManager.GetString("DialogMessageConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to disconnect from FlowSIC500?.
        /// </summary>
        public static string DialogMessageDisconnect {
            get {
                return ResourceManager.GetString("DialogMessageDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FlowSIC500:.
        /// </summary>
        public static string LabelFlowsic500 {
            get {
                return ResourceManager.GetString("LabelFlowsic500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metrology Unit.
        /// </summary>
        public static string LabelMetrologyCrc {
            get {
                return ResourceManager.GetString("LabelMetrologyCrc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial Number:.
        /// </summary>
        public static string LabelSerialNumber {
            get {
                return ResourceManager.GetString("LabelSerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Station:.
        /// </summary>
        public static string LabelStation {
            get {
                return ResourceManager.GetString("LabelStation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FlowGate500.
        /// </summary>
        public static string TitleFlowGate500 {
            get {
                return ResourceManager.GetString("TitleFlowGate500", resourceCulture);
            }
        }
    }
}
