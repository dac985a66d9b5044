namespace AutoGRAPHMobile.Resources {
   /// <summary>
   ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
   /// </summary>
   // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
   // с помощью такого средства, как ResGen или Visual Studio.
   // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
   // с параметром /str или заново постройте свой проект VS.
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
   [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
   [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
   internal class AGResources_TimeIntervals {
      private static global::System.Resources.ResourceManager resourceMan;
      
      private static global::System.Globalization.CultureInfo resourceCulture;
      
      [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
      internal AGResources_TimeIntervals() {
      }
      
      /// <summary>
      ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
      /// </summary>
      [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Resources.ResourceManager ResourceManager {
         get {
            if (object.ReferenceEquals(resourceMan, null)) {
               global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AutoGRAPHMobile.Resources.AGResources.TimeIntervals", typeof(AGResources_TimeIntervals).Assembly);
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
      
      internal static string StringBeginDay {
         get {
            return ResourceManager.GetString("StringBeginDay", resourceCulture);
         }
      }
      
      internal static string StringBeginDecade {
         get {
            return ResourceManager.GetString("StringBeginDecade", resourceCulture);
         }
      }
      
      internal static string StringBeginHour {
         get {
            return ResourceManager.GetString("StringBeginHour", resourceCulture);
         }
      }
      
      internal static string StringBeginMonth {
         get {
            return ResourceManager.GetString("StringBeginMonth", resourceCulture);
         }
      }
      
      internal static string StringBeginQuarter {
         get {
            return ResourceManager.GetString("StringBeginQuarter", resourceCulture);
         }
      }
      
      internal static string StringBeginWeek {
         get {
            return ResourceManager.GetString("StringBeginWeek", resourceCulture);
         }
      }
      
      internal static string StringLast15Minuts {
         get {
            return ResourceManager.GetString("StringLast15Minuts", resourceCulture);
         }
      }
      
      internal static string StringLast30Minuts {
         get {
            return ResourceManager.GetString("StringLast30Minuts", resourceCulture);
         }
      }
      
      internal static string StringLastDay {
         get {
            return ResourceManager.GetString("StringLastDay", resourceCulture);
         }
      }
      
      internal static string StringLastHour {
         get {
            return ResourceManager.GetString("StringLastHour", resourceCulture);
         }
      }
      
      internal static string StringLastMonth {
         get {
            return ResourceManager.GetString("StringLastMonth", resourceCulture);
         }
      }
      
      internal static string StringLastWeek {
         get {
            return ResourceManager.GetString("StringLastWeek", resourceCulture);
         }
      }
      
      internal static string StringPreviousDay {
         get {
            return ResourceManager.GetString("StringPreviousDay", resourceCulture);
         }
      }
      
      internal static string StringPreviousDecade {
         get {
            return ResourceManager.GetString("StringPreviousDecade", resourceCulture);
         }
      }
      
      internal static string StringPreviousHour {
         get {
            return ResourceManager.GetString("StringPreviousHour", resourceCulture);
         }
      }
      
      internal static string StringPreviousMonth {
         get {
            return ResourceManager.GetString("StringPreviousMonth", resourceCulture);
         }
      }
      
      internal static string StringPreviousQuarter {
         get {
            return ResourceManager.GetString("StringPreviousQuarter", resourceCulture);
         }
      }
      
      internal static string StringPreviousWeek {
         get {
            return ResourceManager.GetString("StringPreviousWeek", resourceCulture);
         }
      }
   }
}
