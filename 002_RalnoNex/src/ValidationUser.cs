/*
 * Builds a device profile for validation: manufacturer, model, SDK level and an identifier taken
 * from MediaDrm or the build serial, with an optional MAC lookup. The constructor fills every
 * field at once. Each string property turns a null backing field into an empty string. GetInfo
 * joins the manufacturer, model and identifier into one line.
 */
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Android.App;
using Android.Content;
using System;
using System.Runtime.InteropServices;
using Android.Runtime;
using Android.Media;
using Java.Util;
using Android.Util;

namespace RalnoNex
{
  [Guid("8414BCA8-99B5-4CF5-BA4D-34694D070626")]
  public class ValidationUser
  {
    private const string TAG = "-- VALIDATION USER --";

    private string _productionKey;
    private string _manufacturer;
    private string _model;
    private string _androidVersion;
    private string _uniqueId;
    /// <summary>
    /// The getters never return null, even when a caller sets null.
    /// </summary>
    public string ProductKey { get { return _productionKey ?? ""; } set { _productionKey = value; } }
    public string Manufacturer { get { return _manufacturer ?? ""; } set { _manufacturer = value; } }
    public string Model { get { return _model ?? ""; } set { _model = value; } }
    public string AndroidVersion { get { return _androidVersion ?? ""; } set { _androidVersion = value; } }
    public string UniqueId { get { return _uniqueId ?? ""; } set { _uniqueId = value; } }

    public Context UserContext { get; set; }
    
    public ValidationUser(Context context) {
      UserContext = context;
      Manufacturer = Build.Manufacturer;
      Model = Build.Model;
      // Formats the numeric SDK level to at least two digits, so 9 becomes "09" and 33 stays "33".
      AndroidVersion = ((int)Build.VERSION.SdkInt).ToString("d2");
      UniqueId = GetUniqueId();
    }

    /// <summary>
    /// Reads from WifiManager only below API level S. Newer levels, and any exception, return the
    /// same placeholder.
    /// </summary>
    public string GetMacAddressFromSystem() {
      try {
        if (Build.VERSION.SdkInt < BuildVersionCodes.S) {
          WifiManager wifiManager = (WifiManager)UserContext.GetSystemService(Context.WifiService);
          return wifiManager.ConnectionInfo.MacAddress;
        } else 
          return "MACAddressUnavailable";
      } catch {
        return "MACAddressUnavailable";
      }
    }

    public string GetInfo() {
      return $"{Manufacturer} {Model}: {UniqueId}";
    }

    /// <summary>
    /// The method used depends on the API level: R and above join four MediaDrm ids, O up to below
    /// R use the first id that works, and older devices return Build.Serial.
    /// </summary>
    private string GetUniqueId() {
      if (Build.VERSION.SdkInt >= BuildVersionCodes.R) {
        UUID WIDEVINE = new UUID(-0x121074568629b532L, -0x5c37d8232ae2de13L);
        UUID CLEARKEY = new UUID(1186680826959645954L, -5988876978535335093L);
        UUID FAIRPLAY = new UUID(-0x1d8e62a7567a4c37L, 0x781ab030af78d30eL);
        UUID PLAYREADY = new UUID(-7348484286925749626L, -6083546864340672619L);

        string widevineId = GetDrmUniqueId(WIDEVINE);
        string clearKeyId = GetDrmUniqueId(CLEARKEY);
        string fairplayId = GetDrmUniqueId(FAIRPLAY);
        string playreadyId = GetDrmUniqueId(PLAYREADY);

        // A scheme that throws gives null, which joins as an empty segment between the dashes.
        return widevineId + "-" + clearKeyId + "-" + fairplayId + "-" + playreadyId;

      } else if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
        UUID WIDEVINE = new UUID(-0x121074568629b532L, -0x5c37d8232ae2de13L);
        UUID CLEARKEY = new UUID(1186680826959645954L, -5988876978535335093L);
        
        string widevineId = GetDrmUniqueId(WIDEVINE);
        // Falls back from the first scheme to the second, and uses the placeholder only when both
        // fail.
        if (widevineId == null) {
          widevineId = GetDrmUniqueId(CLEARKEY);
          if (widevineId == null) {
            widevineId = "UniqueIdUnavailable";
          }
        }

        return widevineId;
      } else 
        return Build.Serial;
    }

    // Use MediaDrm API to retrieve the uniqueID (Android 8+)
    private string GetDrmUniqueId(UUID drmId) {

      MediaDrm mediaDrm = null;
      try {
        mediaDrm = new MediaDrm(drmId);
        // The byte array is turned into hex pairs with the dashes removed: bytes 0x0A and 0xFF
        // give "0A-FF" and then "0AFF".
        return BitConverter.ToString(mediaDrm.GetPropertyByteArray(MediaDrm.PropertyDeviceUniqueId)).Replace("-", "");

      } catch (Exception ex) {
        Log.Debug(TAG, "ERROR - Could not get DRM unique id: " + ex.Message);
        // Returning null lets callers fall back or join; the finally block still runs, and the
        // null check there covers a constructor that threw.
        return null;

      } finally {
        // To free up memory resources, use the appropriate method to release the resources used by the MediaDrm object
        if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
          mediaDrm?.Close();
        else
          mediaDrm?.Release();
      }
    }
  }
}
