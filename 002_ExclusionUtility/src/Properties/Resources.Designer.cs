namespace ExclusionUtility.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ExclusionUtility.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Icon ASSEMBLY_ICON {
            get {
                object obj = ResourceManager.GetObject("ASSEMBLY_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is not a .NET assembly or cannot be read: .
        /// </summary>
        internal static string BAD_FILE_FORMAT {
            get {
                return ResourceManager.GetString("BAD_FILE_FORMAT", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon CLASS_ICON {
            get {
                object obj = ResourceManager.GetObject("CLASS_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon EVENT_ICON {
            get {
                object obj = ResourceManager.GetObject("EVENT_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon FIELD_ICON {
            get {
                object obj = ResourceManager.GetObject("FIELD_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown parameter: .
        /// </summary>
        internal static string INVALID_PARAM_ERROR {
            get {
                return ResourceManager.GetString("INVALID_PARAM_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exclusion Utility.
        /// </summary>
        internal static string MESSAGE_TITLE {
            get {
                return ResourceManager.GetString("MESSAGE_TITLE", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon METHOD_ICON {
            get {
                object obj = ResourceManager.GetObject("METHOD_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon MODULE_ICON {
            get {
                object obj = ResourceManager.GetObject("MODULE_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exclusion Utility is already running. Only one copy can run at a time..
        /// </summary>
        internal static string ONE_COPY_WARNING {
            get {
                return ResourceManager.GetString("ONE_COPY_WARNING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing parameter: .
        /// </summary>
        internal static string PARAM_MISSING_ERROR {
            get {
                return ResourceManager.GetString("PARAM_MISSING_ERROR", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon PROJECT_ICON {
            get {
                object obj = ResourceManager.GetObject("PROJECT_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PROPERTY_ICON {
            get {
                object obj = ResourceManager.GetObject("PROPERTY_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The command line cannot be read..
        /// </summary>
        internal static string UNKNOWN_PARSER_ERROR {
            get {
                return ResourceManager.GetString("UNKNOWN_PARSER_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project file cannot be opened..
        /// </summary>
        internal static string XML_FILE_OPEN_ERROR {
            get {
                return ResourceManager.GetString("XML_FILE_OPEN_ERROR", resourceCulture);
            }
        }
    }
}
