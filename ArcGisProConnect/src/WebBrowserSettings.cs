/*
 * Holds two enums for browser feature control: bit flags that say where a setting applies, and a
 * numbered list of features. The class declares no other members.
 */
using Microsoft.Win32;

namespace ArcGis_Pro_Connect
{
  [System.Security.SuppressUnmanagedCodeSecurity]
  class WebBrowserSettings
  {
    #region Interop
    public enum SettingType
    {
      /// <summary>
      /// Each value is a single bit, so values can be combined with bitwise OR.
      /// </summary>
      SET_FEATURE_THREAD = 0x0001,
      SET_FEATURE_ON_PROCESS = 0x0002,
      SET_FEATURE_IN_REGISTRY = 0x0004,
      SET_FEATURE_ON_THREAD_LOCALMACHINE = 0x0008,
      SET_FEATURE_ON_THREAD_INTRANET = 0x0010,
      SET_FEATURE_ON_THREAD_TRUSTED = 0x0020,
      SET_FEATURE_ON_THREAD_INTERNET = 0x0040,
      SET_FEATURE_ON_THREAD_RESTRICTED = 0x0080,
    }

    public enum BrowserFeatureList
    {
      /// <summary>
      /// Values run from 0 in declared order, so FEATURE_ENTRY_COUNT equals 19, the number of
      /// features before it; inserting a member shifts every later value.
      /// </summary>
      FEATURE_OBJECT_CACHING,
      FEATURE_ZONE_ELEVATION,
      FEATURE_MIME_HANDLING,
      FEATURE_MIME_SNIFFING,
      FEATURE_WINDOW_RESTRICTIONS,
      FEATURE_WEBOC_POPUPMANAGEMENT,
      FEATURE_BEHAVIORS,
      FEATURE_DISABLE_MK_PROTOCOL,
      FEATURE_LOCALMACHINE_LOCKDOWN,
      FEATURE_SECURITYBAND,
      FEATURE_RESTRICT_ACTIVEXINSTALL,
      FEATURE_VALIDATE_NAVIGATE_URL,
      FEATURE_RESTRICT_FILEDOWNLOAD,
      FEATURE_ADDON_MANAGEMENT,
      FEATURE_PROTOCOL_LOCKDOWN,
      FEATURE_HTTP_USERNAME_PASSWORD_DISABLE,
      FEATURE_SAFE_BINDTOOBJECT,
      FEATURE_UNC_SAVEDFILECHECK,
      FEATURE_GET_URL_DOM_FILEPATH_UNENCODED,
      FEATURE_ENTRY_COUNT
    }

    #endregion Interop
  }
}
