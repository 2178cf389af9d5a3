namespace DataModel.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Text {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Text() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataModel.Localization.Text", typeof(Text).Assembly);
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
        ///   Looks up a localized string similar to {0}, heat {1}, {2} marks.
        /// </summary>
        public static string DeviceStateString {
            get {
                return ResourceManager.GetString("DeviceStateString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Started, no data.
        /// </summary>
        public static string DeviceStates_StartNoData {
            get {
                return ResourceManager.GetString("DeviceStates_StartNoData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data loaded.
        /// </summary>
        public static string DeviceStates_StartDataLoaded {
            get {
                return ResourceManager.GetString("DeviceStates_StartDataLoaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Released.
        /// </summary>
        public static string DeviceStates_StartRelease {
            get {
                return ResourceManager.GetString("DeviceStates_StartRelease", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Old data.
        /// </summary>
        public static string DeviceStates_StartOldData {
            get {
                return ResourceManager.GetString("DeviceStates_StartOldData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Final marking.
        /// </summary>
        public static string DeviceStates_MarkingFinal {
            get {
                return ResourceManager.GetString("DeviceStates_MarkingFinal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All places set.
        /// </summary>
        public static string DeviceStates_FinalAllPlacesSet {
            get {
                return ResourceManager.GetString("DeviceStates_FinalAllPlacesSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dance confirmed.
        /// </summary>
        public static string DeviceStates_FinalDanceConfirmed {
            get {
                return ResourceManager.GetString("DeviceStates_FinalDanceConfirmed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Qualification marking.
        /// </summary>
        public static string DeviceStates_MarkingQualification {
            get {
                return ResourceManager.GetString("DeviceStates_MarkingQualification", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Help marks.
        /// </summary>
        public static string DeviceStates_QualfificationHelpmarks {
            get {
                return ResourceManager.GetString("DeviceStates_QualfificationHelpmarks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language selection.
        /// </summary>
        public static string DeviceStates_LanguageSelection {
            get {
                return ResourceManager.GetString("DeviceStates_LanguageSelection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        public static string DeviceStates_Message {
            get {
                return ResourceManager.GetString("DeviceStates_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signature.
        /// </summary>
        public static string DeviceStates_Signature {
            get {
                return ResourceManager.GetString("DeviceStates_Signature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Marking complete.
        /// </summary>
        public static string DeviceStates_CompleteMarking {
            get {
                return ResourceManager.GetString("DeviceStates_CompleteMarking", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signature.
        /// </summary>
        public static string DeviceStates_Signed {
            get {
                return ResourceManager.GetString("DeviceStates_Signed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Marking complete.
        /// </summary>
        public static string DeviceStates_MarkingComplete {
            get {
                return ResourceManager.GetString("DeviceStates_MarkingComplete", resourceCulture);
            }
        }
    }
}
