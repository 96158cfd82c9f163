namespace ClrProfilerManager.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(),
     global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute(
            "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(
            global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp =
                        new global::System.Resources.ResourceManager(
                            "ClrProfilerManager.Properties.Resources",
                            typeof(Resources).Assembly
                        );
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(
            global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ANOTHER_SESSION_ERROR
        {
            get
            {
                return ResourceManager.GetString("ANOTHER_SESSION_ERROR", resourceCulture);
            }
        }

        internal static string APP_START_ERROR
        {
            get
            {
                return ResourceManager.GetString("APP_START_ERROR", resourceCulture);
            }
        }

        internal static string BAD_IMAGE_ERROR
        {
            get
            {
                return ResourceManager.GetString("BAD_IMAGE_ERROR", resourceCulture);
            }
        }

        internal static string BAD_XML_FORMAT_ERROR
        {
            get
            {
                return ResourceManager.GetString("BAD_XML_FORMAT_ERROR", resourceCulture);
            }
        }

        internal static string FILE_NOT_FOUND_ERROR
        {
            get
            {
                return ResourceManager.GetString("FILE_NOT_FOUND_ERROR", resourceCulture);
            }
        }

        internal static string INTERNAL_ERROR
        {
            get
            {
                return ResourceManager.GetString("INTERNAL_ERROR", resourceCulture);
            }
        }

        internal static string INVALID_OPERATION_ERROR
        {
            get
            {
                return ResourceManager.GetString("INVALID_OPERATION_ERROR", resourceCulture);
            }
        }

        internal static string INVALID_VALUE_ERROR
        {
            get
            {
                return ResourceManager.GetString("INVALID_VALUE_ERROR", resourceCulture);
            }
        }

        internal static string NO_ACTIVE_SESSION_ERROR
        {
            get
            {
                return ResourceManager.GetString("NO_ACTIVE_SESSION_ERROR", resourceCulture);
            }
        }

        internal static string NO_METHODS_SELECTED_ERROR
        {
            get
            {
                return ResourceManager.GetString("NO_METHODS_SELECTED_ERROR", resourceCulture);
            }
        }

        internal static string NO_SNAPSHOT_ERROR
        {
            get
            {
                return ResourceManager.GetString("NO_SNAPSHOT_ERROR", resourceCulture);
            }
        }

        internal static string NOT_MANAGED_IMAGE_ERROR
        {
            get
            {
                return ResourceManager.GetString("NOT_MANAGED_IMAGE_ERROR", resourceCulture);
            }
        }

        internal static string PROFILER_KERNEL_WARN
        {
            get
            {
                return ResourceManager.GetString("PROFILER_KERNEL_WARN", resourceCulture);
            }
        }

        internal static string XML_FILE_OPEN_ERROR
        {
            get
            {
                return ResourceManager.GetString("XML_FILE_OPEN_ERROR", resourceCulture);
            }
        }
    }
}
