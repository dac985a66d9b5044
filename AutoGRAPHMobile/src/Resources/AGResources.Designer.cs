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
   public class AGResources {
      private static global::System.Resources.ResourceManager resourceMan;
      
      private static global::System.Globalization.CultureInfo resourceCulture;
      
      [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
      internal AGResources() {
      }
      
      /// <summary>
      ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
      /// </summary>
      [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      public static global::System.Resources.ResourceManager ResourceManager {
         get {
            if (object.ReferenceEquals(resourceMan, null)) {
               global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AutoGRAPHMobile.Resources.AGResources", typeof(AGResources).Assembly);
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
      public static global::System.Globalization.CultureInfo Culture {
         get {
            return resourceCulture;
         }
         set {
            resourceCulture = value;
         }
      }
      
      public static string String1ColumnView {
         get {
            return ResourceManager.GetString("String1ColumnView", resourceCulture);
         }
      }
      
      public static string String2fa {
         get {
            return ResourceManager.GetString("String2fa", resourceCulture);
         }
      }
      
      public static string StringAbout {
         get {
            return ResourceManager.GetString("StringAbout", resourceCulture);
         }
      }
      
      public static string StringAccountDataNotFilled {
         get {
            return ResourceManager.GetString("StringAccountDataNotFilled", resourceCulture);
         }
      }
      
      public static string StringActions {
         get {
            return ResourceManager.GetString("StringActions", resourceCulture);
         }
      }
      
      public static string StringAddress {
         get {
            return ResourceManager.GetString("StringAddress", resourceCulture);
         }
      }
      
      public static string StringAddressLocation {
         get {
            return ResourceManager.GetString("StringAddressLocation", resourceCulture);
         }
      }
      
      public static string StringAppearance {
         get {
            return ResourceManager.GetString("StringAppearance", resourceCulture);
         }
      }
      
      public static string StringAuthor {
         get {
            return ResourceManager.GetString("StringAuthor", resourceCulture);
         }
      }
      
      public static string StringAuthorName {
         get {
            return ResourceManager.GetString("StringAuthorName", resourceCulture);
         }
      }
      
      public static string StringAutoLogin {
         get {
            return ResourceManager.GetString("StringAutoLogin", resourceCulture);
         }
      }
      
      public static string StringBilling {
         get {
            return ResourceManager.GetString("StringBilling", resourceCulture);
         }
      }
      
      public static string StringCacheIsDeleted {
         get {
            return ResourceManager.GetString("StringCacheIsDeleted", resourceCulture);
         }
      }
      
      public static string StringCancel {
         get {
            return ResourceManager.GetString("StringCancel", resourceCulture);
         }
      }
      
      public static string StringCaptionWhatsNew {
         get {
            return ResourceManager.GetString("StringCaptionWhatsNew", resourceCulture);
         }
      }
      
      public static string StringCarFocus {
         get {
            return ResourceManager.GetString("StringCarFocus", resourceCulture);
         }
      }
      
      public static string StringClearMapCache {
         get {
            return ResourceManager.GetString("StringClearMapCache", resourceCulture);
         }
      }
      
      public static string StringClose {
         get {
            return ResourceManager.GetString("StringClose", resourceCulture);
         }
      }
      
      public static string StringCommonPreferences {
         get {
            return ResourceManager.GetString("StringCommonPreferences", resourceCulture);
         }
      }
      
      public static string StringContentLoadingError {
         get {
            return ResourceManager.GetString("StringContentLoadingError", resourceCulture);
         }
      }
      
      public static string StringContour {
         get {
            return ResourceManager.GetString("StringContour", resourceCulture);
         }
      }
      
      public static string StringDayDisplay {
         get {
            return ResourceManager.GetString("StringDayDisplay", resourceCulture);
         }
      }
      
      public static string StringDeleteMapCache {
         get {
            return ResourceManager.GetString("StringDeleteMapCache", resourceCulture);
         }
      }
      
      public static string StringDemo {
         get {
            return ResourceManager.GetString("StringDemo", resourceCulture);
         }
      }
      
      public static string StringDomainPlaceholder {
         get {
            return ResourceManager.GetString("StringDomainPlaceholder", resourceCulture);
         }
      }
      
      public static string StringEMail {
         get {
            return ResourceManager.GetString("StringEMail", resourceCulture);
         }
      }
      
      public static string StringEnterCode {
         get {
            return ResourceManager.GetString("StringEnterCode", resourceCulture);
         }
      }
      
      public static string StringError {
         get {
            return ResourceManager.GetString("StringError", resourceCulture);
         }
      }
      
      public static string StringExit {
         get {
            return ResourceManager.GetString("StringExit", resourceCulture);
         }
      }
      
      public static string StringFax {
         get {
            return ResourceManager.GetString("StringFax", resourceCulture);
         }
      }
      
      public static string StringFrom {
         get {
            return ResourceManager.GetString("StringFrom", resourceCulture);
         }
      }
      
      public static string StringGeoFences {
         get {
            return ResourceManager.GetString("StringGeoFences", resourceCulture);
         }
      }
      
      public static string StringGeoFencesImages {
         get {
            return ResourceManager.GetString("StringGeoFencesImages", resourceCulture);
         }
      }
      
      public static string StringGeoFencesLabels {
         get {
            return ResourceManager.GetString("StringGeoFencesLabels", resourceCulture);
         }
      }
      
      public static string StringGoToWebSite {
         get {
            return ResourceManager.GetString("StringGoToWebSite", resourceCulture);
         }
      }
      
      public static string StringGroup {
         get {
            return ResourceManager.GetString("StringGroup", resourceCulture);
         }
      }
      
      public static string StringInvalidResponse {
         get {
            return ResourceManager.GetString("StringInvalidResponse", resourceCulture);
         }
      }
      
      public static string StringKm {
         get {
            return ResourceManager.GetString("StringKm", resourceCulture);
         }
      }
      
      public static string StringKmH {
         get {
            return ResourceManager.GetString("StringKmH", resourceCulture);
         }
      }
      
      public static string StringLastAddress {
         get {
            return ResourceManager.GetString("StringLastAddress", resourceCulture);
         }
      }
      
      public static string StringLinkOldApk {
         get {
            return ResourceManager.GetString("StringLinkOldApk", resourceCulture);
         }
      }
      
      public static string StringListVehicles {
         get {
            return ResourceManager.GetString("StringListVehicles", resourceCulture);
         }
      }
      
      public static string StringLoading {
         get {
            return ResourceManager.GetString("StringLoading", resourceCulture);
         }
      }
      
      public static string StringLoading1 {
         get {
            return ResourceManager.GetString("StringLoading1", resourceCulture);
         }
      }
      
      public static string StringLogin {
         get {
            return ResourceManager.GetString("StringLogin", resourceCulture);
         }
      }
      
      public static string StringLoginPlaceholder {
         get {
            return ResourceManager.GetString("StringLoginPlaceholder", resourceCulture);
         }
      }
      
      public static string StringM {
         get {
            return ResourceManager.GetString("StringM", resourceCulture);
         }
      }
      
      public static string StringMap {
         get {
            return ResourceManager.GetString("StringMap", resourceCulture);
         }
      }
      
      public static string StringMapCaching {
         get {
            return ResourceManager.GetString("StringMapCaching", resourceCulture);
         }
      }
      
      public static string StringMaps {
         get {
            return ResourceManager.GetString("StringMaps", resourceCulture);
         }
      }
      
      public static string StringMenu {
         get {
            return ResourceManager.GetString("StringMenu", resourceCulture);
         }
      }
      
      public static string StringName {
         get {
            return ResourceManager.GetString("StringName", resourceCulture);
         }
      }
      
      public static string StringNavigator {
         get {
            return ResourceManager.GetString("StringNavigator", resourceCulture);
         }
      }
      
      public static string StringNo {
         get {
            return ResourceManager.GetString("StringNo", resourceCulture);
         }
      }
      
      public static string StringNoData {
         get {
            return ResourceManager.GetString("StringNoData", resourceCulture);
         }
      }
      
      public static string StringNoOffScreen {
         get {
            return ResourceManager.GetString("StringNoOffScreen", resourceCulture);
         }
      }
      
      public static string StringNoOffScreenDesc {
         get {
            return ResourceManager.GetString("StringNoOffScreenDesc", resourceCulture);
         }
      }
      
      public static string StringNotFound {
         get {
            return ResourceManager.GetString("StringNotFound", resourceCulture);
         }
      }
      
      public static string StringNotSupported {
         get {
            return ResourceManager.GetString("StringNotSupported", resourceCulture);
         }
      }
      
      public static string StringOk {
         get {
            return ResourceManager.GetString("StringOk", resourceCulture);
         }
      }
      
      public static string StringOldWebServer {
         get {
            return ResourceManager.GetString("StringOldWebServer", resourceCulture);
         }
      }
      
      public static string StringOnMap {
         get {
            return ResourceManager.GetString("StringOnMap", resourceCulture);
         }
      }
      
      public static string StringOrganisationName {
         get {
            return ResourceManager.GetString("StringOrganisationName", resourceCulture);
         }
      }
      
      public static string StringOrganizations {
         get {
            return ResourceManager.GetString("StringOrganizations", resourceCulture);
         }
      }
      
      public static string StringOurDealers {
         get {
            return ResourceManager.GetString("StringOurDealers", resourceCulture);
         }
      }
      
      public static string StringParameters {
         get {
            return ResourceManager.GetString("StringParameters", resourceCulture);
         }
      }
      
      public static string StringPasswordPlaceholder {
         get {
            return ResourceManager.GetString("StringPasswordPlaceholder", resourceCulture);
         }
      }
      
      public static string StringPeriod {
         get {
            return ResourceManager.GetString("StringPeriod", resourceCulture);
         }
      }
      
      public static string StringPhones {
         get {
            return ResourceManager.GetString("StringPhones", resourceCulture);
         }
      }
      
      public static string StringPositionNotDetermined {
         get {
            return ResourceManager.GetString("StringPositionNotDetermined", resourceCulture);
         }
      }
      
      public static string StringReadingСontent {
         get {
            return ResourceManager.GetString("StringReadingСontent", resourceCulture);
         }
      }
      
      public static string StringReasonSendLogs {
         get {
            return ResourceManager.GetString("StringReasonSendLogs", resourceCulture);
         }
      }
      
      public static string StringRoute {
         get {
            return ResourceManager.GetString("StringRoute", resourceCulture);
         }
      }
      
      public static string StringSaveLocalOrg {
         get {
            return ResourceManager.GetString("StringSaveLocalOrg", resourceCulture);
         }
      }
      
      public static string StringSaveOpenGroup {
         get {
            return ResourceManager.GetString("StringSaveOpenGroup", resourceCulture);
         }
      }
      
      public static string StringSearch {
         get {
            return ResourceManager.GetString("StringSearch", resourceCulture);
         }
      }
      
      public static string StringSelectPeriod {
         get {
            return ResourceManager.GetString("StringSelectPeriod", resourceCulture);
         }
      }
      
      public static string StringSendLogs {
         get {
            return ResourceManager.GetString("StringSendLogs", resourceCulture);
         }
      }
      
      public static string StringSendTo2GisNavigator {
         get {
            return ResourceManager.GetString("StringSendTo2GisNavigator", resourceCulture);
         }
      }
      
      public static string StringSendToCityMobil {
         get {
            return ResourceManager.GetString("StringSendToCityMobil", resourceCulture);
         }
      }
      
      public static string StringSendToUber {
         get {
            return ResourceManager.GetString("StringSendToUber", resourceCulture);
         }
      }
      
      public static string StringSendToYandexGo {
         get {
            return ResourceManager.GetString("StringSendToYandexGo", resourceCulture);
         }
      }
      
      public static string StringSendToYandexMaps {
         get {
            return ResourceManager.GetString("StringSendToYandexMaps", resourceCulture);
         }
      }
      
      public static string StringSendToYandexNavigator {
         get {
            return ResourceManager.GetString("StringSendToYandexNavigator", resourceCulture);
         }
      }
      
      public static string StringSerial {
         get {
            return ResourceManager.GetString("StringSerial", resourceCulture);
         }
      }
      
      public static string StringServer {
         get {
            return ResourceManager.GetString("StringServer", resourceCulture);
         }
      }
      
      public static string StringServiceProvider {
         get {
            return ResourceManager.GetString("StringServiceProvider", resourceCulture);
         }
      }
      
      public static string StringSettings {
         get {
            return ResourceManager.GetString("StringSettings", resourceCulture);
         }
      }
      
      public static string StringShowTotalCell {
         get {
            return ResourceManager.GetString("StringShowTotalCell", resourceCulture);
         }
      }
      
      public static string StringStagesIcons {
         get {
            return ResourceManager.GetString("StringStagesIcons", resourceCulture);
         }
      }
      
      public static string StringStartupActions {
         get {
            return ResourceManager.GetString("StringStartupActions", resourceCulture);
         }
      }
      
      public static string StringStill {
         get {
            return ResourceManager.GetString("StringStill", resourceCulture);
         }
      }
      
      public static string StringStoped {
         get {
            return ResourceManager.GetString("StringStoped", resourceCulture);
         }
      }
      
      public static string StringStops {
         get {
            return ResourceManager.GetString("StringStops", resourceCulture);
         }
      }
      
      public static string StringSupport {
         get {
            return ResourceManager.GetString("StringSupport", resourceCulture);
         }
      }
      
      public static string StringTimeInterval {
         get {
            return ResourceManager.GetString("StringTimeInterval", resourceCulture);
         }
      }
      
      public static string StringTo {
         get {
            return ResourceManager.GetString("StringTo", resourceCulture);
         }
      }
      
      public static string StringToAppleMaps {
         get {
            return ResourceManager.GetString("StringToAppleMaps", resourceCulture);
         }
      }
      
      public static string StringToGoogleMaps {
         get {
            return ResourceManager.GetString("StringToGoogleMaps", resourceCulture);
         }
      }
      
      public static string StringTrack {
         get {
            return ResourceManager.GetString("StringTrack", resourceCulture);
         }
      }
      
      public static string StringUnpacking {
         get {
            return ResourceManager.GetString("StringUnpacking", resourceCulture);
         }
      }
      
      public static string StringUpdate {
         get {
            return ResourceManager.GetString("StringUpdate", resourceCulture);
         }
      }
      
      public static string StringUser {
         get {
            return ResourceManager.GetString("StringUser", resourceCulture);
         }
      }
      
      public static string StringUseVolumeButtonsForMapLevelChange {
         get {
            return ResourceManager.GetString("StringUseVolumeButtonsForMapLevelChange", resourceCulture);
         }
      }
      
      public static string StringVehicle {
         get {
            return ResourceManager.GetString("StringVehicle", resourceCulture);
         }
      }
      
      public static string StringVehicleHasNoCoordinates {
         get {
            return ResourceManager.GetString("StringVehicleHasNoCoordinates", resourceCulture);
         }
      }
      
      public static string StringVersion {
         get {
            return ResourceManager.GetString("StringVersion", resourceCulture);
         }
      }
      
      public static string StringVersionHistory {
         get {
            return ResourceManager.GetString("StringVersionHistory", resourceCulture);
         }
      }
      
      public static string StringWebSite {
         get {
            return ResourceManager.GetString("StringWebSite", resourceCulture);
         }
      }
      
      public static string StringWebSupport {
         get {
            return ResourceManager.GetString("StringWebSupport", resourceCulture);
         }
      }
      
      public static string StringWorkingHours {
         get {
            return ResourceManager.GetString("StringWorkingHours", resourceCulture);
         }
      }
      
      public static string StringWriteEmail {
         get {
            return ResourceManager.GetString("StringWriteEmail", resourceCulture);
         }
      }
      
      public static string StringYes {
         get {
            return ResourceManager.GetString("StringYes", resourceCulture);
         }
      }
      
      public static string StringYouLogout {
         get {
            return ResourceManager.GetString("StringYouLogout", resourceCulture);
         }
      }
   }
}
