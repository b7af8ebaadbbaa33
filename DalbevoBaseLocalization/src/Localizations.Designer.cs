namespace Dalbevo.Base.Localization {
    using System.Reflection;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Localizations {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public Localizations() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dalbevo.Base.Localization.Localizations", typeof(Localizations).GetTypeInfo().Assembly);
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
        
        public static string Agent_DiscoverContent {
            get {
                return ResourceManager.GetString("Agent_DiscoverContent", resourceCulture);
            }
        }
        
        public static string Agent_DiscoverContent_2 {
            get {
                return ResourceManager.GetString("Agent_DiscoverContent_2", resourceCulture);
            }
        }
        
        public static string Agent_DiscoverContent_3 {
            get {
                return ResourceManager.GetString("Agent_DiscoverContent_3", resourceCulture);
            }
        }
        
        public static string Agent_DiscoverTitle {
            get {
                return ResourceManager.GetString("Agent_DiscoverTitle", resourceCulture);
            }
        }
        
        public static string Agent_DiscoverTitle_2 {
            get {
                return ResourceManager.GetString("Agent_DiscoverTitle_2", resourceCulture);
            }
        }
        
        public static string Agent_DiscoverTitle_3 {
            get {
                return ResourceManager.GetString("Agent_DiscoverTitle_3", resourceCulture);
            }
        }
    }
}
