namespace SydaLia.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SydaLia.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root&gt;
        ///    &lt;response id = &quot;QUERY&quot; command_name=&quot;member&quot;&gt;
        ///      &lt;parameter id = &quot;#MEM.1-1"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-2"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-3"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-4"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-5"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-6"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-7"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-8"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-9"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-10"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-11"/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-12"/&gt; ///   [остаток строки не показан]&quot;;.
        /// </summary>
        internal static string MV5 {
            get {
                return ResourceManager.GetString("MV5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root&gt;
        ///    &lt;response id = &quot;QUERY&quot; command_name=&quot;member&quot;&gt;
        ///      &lt;parameter id = &quot;#MEM.1-1&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-2&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-3&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-4&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-5&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-6&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-7&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-8&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-9&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-10&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-11&quot;/&gt;
        ///      &lt;parameter id = &quot;#MEM.1-12&quot;/&gt; [остаток строки не показан]&quot;;.
        /// </summary>
        internal static string P3000 {
            get {
                return ResourceManager.GetString("P3000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root&gt;
        ///    &lt;command id = &quot;QUERY&quot; command_name=&quot;member&quot;&gt;
        ///      &lt;parameter id = &quot;#MEM.1-1&quot; >
        ///        &lt;command id=&quot;ERROR&quot; command_name=&quot;ERROR&quot;&gt;
        ///          &lt;parameter name=&quot;value&quot; count=&quot;0&quot; repeat_count=&quot;1&quot;>&lt;/parameter&gt;
        ///        &lt;/command&gt;        
        ///      &lt;/parameter&gt;    
        ///      &lt;parameter id = &quot;#MEM.1-2&quot; >
        ///        &lt;command id=&quot;HANDSHAKE&quot; command_name=&quot;HANDSHAKE&quot;&gt;          
        ///        &lt;/command&gt;        
        ///      &lt;/parameter&gt;      
        ///      &lt;parameter id=&quot;#MEM [остаток строки не показан]&quot;;.
        /// </summary>
        internal static string P3K {
            get {
                return ResourceManager.GetString("P3K", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root&gt;
        ///    &lt;command id = &quot;POWER&quot; command_name=&quot;POWER&quot;&gt;
        ///      &lt;parameter name = &quot;power_state&quot; type = &quot;BASIC&quot;&gt;
        ///        &lt;format type = &quot;CONST&quot; const_value=&quot;ON?&quot;/&gt;
        ///      &lt;/parameter&gt;
        ///    &lt;/command&gt;
        ///  &lt;/root&gt;
        ///&lt;/protocol&gt;.
        /// </summary>
        internal static string PLumen {
            get {
                return ResourceManager.GetString("PLumen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root&gt;
        ///    &lt;command id = &quot;QUERY&quot; command_name=&quot;MEM&quot;&gt;
        ///      &lt;parameter id = &quot;#MEM.1-1&quot; >
        ///        &lt;description>Temperature Select. 0:F, 1:C.
        ///        &lt;/description>
        ///        &lt;command id=&quot;ERROR&quot; command_name=&quot;ERROR&quot;&gt;
        ///          &lt;parameter name=&quot;value&quot; count=&quot;0&quot; repeat_count=&quot;1&quot;>&lt;/parameter&gt;
        ///        &lt;/command&gt;        
        ///      &lt;/parameter&gt;    
        ///      &lt;parameter id = &quot;#MEM.1-2&quot; >
        ///        &lt;description>Tempe [остаток строки не показан]&quot;;.
        /// </summary>
        internal static string PLumens_728 {
            get {
                return ResourceManager.GetString("PLumens_728", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root&gt;
        ///    &lt;response id = &quot;QUERY&quot; command_name=&quot;member&quot;&gt;
        ///      &lt;parameter id = &quot;#MEM.1-1&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-2&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-3&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-4&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-5&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-6&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-7&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-8&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-9&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-10&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-11&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-12&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-13&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-14&quot; /&gt;
        ///      &lt;param [остаток строки не показан]&quot;;.
        /// </summary>
        internal static string PLumens_747 {
            get {
                return ResourceManager.GetString("PLumens_747", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную &lt;protocol&gt;
        ///  &lt;root version=&quot;1.0&quot;&gt;
        ///    &lt;command id = &quot;QUERY&quot; command_name=&quot;member&quot;&gt;
        ///      &lt;parameter id = &quot;#MEM.1-1&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-2&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-3&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-4&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-5&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-6&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-7&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-8&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-9&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-10&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-11&quot; /&gt;
        ///      &lt;parameter id = &quot;#MEM.1-12&quot; /&gt;
        ///      &lt;parameter id = &qu [остаток строки не показан]&quot;;.
        /// </summary>
        internal static string PLumens_VP460 {
            get {
                return ResourceManager.GetString("PLumens_VP460", resourceCulture);
            }
        }
    }
}
