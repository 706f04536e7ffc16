namespace ModbusPlugin.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ModbusPlugin.Resources.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Icon ICON_BLOCK_FOLDER {
            get {
                object obj = ResourceManager.GetObject("ICON_BLOCK_FOLDER", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ICON_DATABLOCK {
            get {
                object obj = ResourceManager.GetObject("ICON_DATABLOCK", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon ICON_DEVICE {
            get {
                object obj = ResourceManager.GetObject("ICON_DEVICE", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon ICON_ERROR {
            get {
                object obj = ResourceManager.GetObject("ICON_ERROR", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon ICON_SYMBOL_FOLDER {
            get {
                object obj = ResourceManager.GetObject("ICON_SYMBOL_FOLDER", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon ICON_TAG {
            get {
                object obj = ResourceManager.GetObject("ICON_TAG", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static string LANGUAGE_ENGLISH_UK {
            get {
                return ResourceManager.GetString("LANGUAGE_ENGLISH_UK", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_ENGLISH_US {
            get {
                return ResourceManager.GetString("LANGUAGE_ENGLISH_US", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_FRENCH_FR {
            get {
                return ResourceManager.GetString("LANGUAGE_FRENCH_FR", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_GERMAN_GER {
            get {
                return ResourceManager.GetString("LANGUAGE_GERMAN_GER", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_ITALIAN_IT {
            get {
                return ResourceManager.GetString("LANGUAGE_ITALIAN_IT", resourceCulture);
            }
        }
        
        internal static string LANGUAGE_SPANISH_SP {
            get {
                return ResourceManager.GetString("LANGUAGE_SPANISH_SP", resourceCulture);
            }
        }
        
        internal static string SIMATIC_DESCRIPTION {
            get {
                return ResourceManager.GetString("SIMATIC_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap SIMATIC_IMAGE {
            get {
                object obj = ResourceManager.GetObject("SIMATIC_IMAGE", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SIMATIC_NAME {
            get {
                return ResourceManager.GetString("SIMATIC_NAME", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Icon SIMATICS7_CAPTION_ICON {
            get {
                object obj = ResourceManager.GetObject("SIMATICS7_CAPTION_ICON", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static string TARGET_WINCC_RT_ADVANCED {
            get {
                return ResourceManager.GetString("TARGET_WINCC_RT_ADVANCED", resourceCulture);
            }
        }
        
        internal static string TARGET_WINCC_RT_PROFESSIONAL {
            get {
                return ResourceManager.GetString("TARGET_WINCC_RT_PROFESSIONAL", resourceCulture);
            }
        }
    }
}
