using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;

namespace RalnoNex {

	/// <summary>
	/// SplashActivity to show a loading screen while Xamarin finishes loading
	/// its stuff.
    /// </summary>
	[Activity(
		 Theme          = "@style/SplashScreen",
		 MainLauncher   = true,
		 Icon           = "@drawable/ic_valnelia_with_border_lowRes",
		 ScreenOrientation = ScreenOrientation.Portrait,
		 NoHistory      = true)]

	#region Intent filters and metadata
	[IntentFilter(new []{ "android.hardware.usb.action.USB_DEVICE_ATTACHED" })]
	[MetaData("android.hardware.usb.action.USB_DEVICE_ATTACHED",
			  Resource = "@xml/device_filter" )]
	#endregion

	public class SplashActivity : Activity {

		const string TAG = "--- SPLASH SCREEN ---";

		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			Log.Debug(TAG, "SplashActivity.OnCreate");
		}


		protected override void OnResume() {
			base.OnResume();

			// Wait 3 seconds so the logo is visible on RalnoNex startup
			Task.Delay(3000).Wait();

			Log.Debug(TAG,"Work is finished, start SetupConnection Activity");
			// NoHistory removes the splash screen once it is left, so pressing back does not
			// return to it.
			StartActivity(new Intent(Application.Context, typeof(SetupLanguage)));
		}

	}
}
