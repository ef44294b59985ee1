/*
 * Drives the app through HostSession by typing into and clicking named views, then asserts on the
 * text dump of the current screen. Each test builds its own host. Each request's outcome is
 * awaited with WaitFor under a limit, with host.Output as the failure message. The tests then
 * check that no licence flag or trial data was stored on SharpApplication.
 */
using System;
using Android.Runtime;
using Android.Views;
using Host;
using Xunit;

namespace RalnoNex.Tests
{
    /// <summary>
    /// Jobs 1–5: language, trial registration, trial activation, product-key activation and trial
    /// time. The web services cannot be reached here, so each request ends in the app's own
    /// connection-error path.
    /// </summary>
    public class LicenceJobsTests
    {
        /// <summary>
        /// Instrument table resolved from the repository root, which most tests here build their
        /// host from.
        /// </summary>
        static string Table => AppStartTests.RepoFile("stubs/Host/instrument.txt");

        /// <summary>
        /// Casts the host's application to SharpApplication so tests can read and set its licence
        /// state.
        /// </summary>
        static SharpApplication App(HostSession host) => (SharpApplication)host.Application;

        [Fact]
        public void Job1PortugueseMakesTheNextScreensPortuguese()
        {
            try
            {
                using var host = new HostSession(Table);
                host.Start();
                Assert.Contains("== AuthenticateSharp", host.Execute("click btnSelectPortugueseBR"));
                Assert.Contains("== ActivateSharp", host.Execute("click btnGoToActivation"));
                host.Execute("type edtText abc");
                var screen = host.Execute("click btnActivateKey");
                // The three-letter key is rejected with the Portuguese message, which shows that
                // the language choice reached a screen opened two steps later.
                Assert.Contains("lblRequired TextView \"Chave de ativação inválida\"", screen);
            }
            finally
            {
                // LocaleSetter is static, so Portuguese would carry into later tests. The finally
                // clears language and country even when an assertion fails.
                LocaleSetter.Language = "";
                LocaleSetter.Country = "";
            }
        }

        [Fact]
        public void Job2TrialRegistrationEndsInTheNetworkErrorAndStoresNothing()
        {
            using var host = new HostSession(Table);
            host.StartActivity(typeof(AuthenticateSharp));
            var form = host.Execute("click btnGoToTrialRegistration");
            Assert.Contains("== RegisterSharpTrial", form);
            // Before any input, the country spinner stands at index 29, shown as Brasil, and the
            // email field is empty.
            Assert.Contains("spn_sharp_registration_country Spinner \"[29] Brasil\"", form);
            Assert.Contains("edt_sharp_registration_info_email EditText \"\"", form);

            host.Execute("type edt_sharp_registration_info_name Ana Souza");
            host.Execute("type edt_sharp_registration_info_email ana@example.com");
            host.Execute("select spn_sharp_registration_country 3");
            host.Execute("click btn_sign_up_for_trial");
            // Waits with a limit of 20000 for the error line. On timeout, host.Output shows what
            // the app logged.
            Assert.True(host.WaitFor(s => AppDriver.Line(s, "txt_sharp_registration_error") == "  txt_sharp_registration_error TextView \"No internet connection\"", 20000), host.Output);
            var screen = host.Screen();
            // After the failure the progress layout is hidden, the button is back and the chosen
            // country index 3 is kept. The app stores neither the registration flag nor a
            // username.
            Assert.Contains("lyl_sharp_registration_progress LinearLayout gone", screen);
            Assert.Equal("  btn_sign_up_for_trial Button \"Sign up for a trial\"", AppDriver.Line(screen, "btn_sign_up_for_trial"));
            Assert.Contains("spn_sharp_registration_country Spinner \"[3]", screen);
            Assert.False(App(host).IsUserTrialRegistered);
            Assert.Equal("", App(host).TrialRegistrationUsername);
        }

        [Fact]
        public void Job3TrialKeyShortIsInvalidWithoutRequestLongerEndsInConnectionError()
        {
            using var host = new HostSession(Table);
            host.StartActivity(typeof(ActivateSharpTrial));
            host.Execute("type edtText abc");
            var shortKey = host.Execute("click btnActivateTrialKey");
            Assert.Contains("lblRequired TextView \"Invalid trial key\"", shortKey);
            // The missing log line shows that the short key was refused before any request was
            // made. The eight-character key below does produce that line.
            Assert.DoesNotContain("ACTIVATION TRIAL DB HANDLER", shortKey);

            host.Execute("type edtText k3y9x2ab");
            host.Execute("click btnActivateTrialKey");
            Assert.True(host.WaitFor(s => s.Contains("lblRequired TextView \"Could not reach the activation server. Check your internet connection.\""), 20000), host.Output);
            Assert.Contains("ACTIVATION TRIAL DB HANDLER", host.Output);
            // The first screen line is the activity header, so the app stays on ActivateSharpTrial
            // after the error.
            Assert.Equal("== ActivateSharpTrial", host.Screen().Split('\n')[0]);
            Assert.False(App(host).IsSharpTrialActivated);
        }

        [Fact]
        public void Job4ProductKeyShowsProgressThenConnectionErrorAndButtonComesBack()
        {
            using var host = new HostSession(Table);
            host.StartActivity(typeof(AuthenticateSharp));
            Assert.Contains("== ActivateSharp", host.Execute("click btnGoToActivation"));
            host.Execute("type edtText abc");
            var shortKey = host.Execute("click btnActivateKey");
            Assert.Contains("lblRequired TextView \"Invalid activation key\"", shortKey);
            Assert.DoesNotContain("ACTIVATION DB HANDLER", shortKey);

            host.Execute("type edtText ABCDE-12345-FGHIJ");
            // The touch and a look at the screen in one go on the UI thread: the request is running.
            var activity = (ActivateSharp)host.CurrentActivity;
            // The starting values are the opposite of the expected ones, so the asserts below fail
            // unless the lambda actually ran and read both views.
            ViewStates progress = ViewStates.Gone, button = ViewStates.Visible;
            AppRuntime.RunOnUiThreadAndWait(() =>
            {
                activity.mBtnActivateKey.TouchClick();
                progress = activity.mLylActivationProgress.Visibility;
                button = activity.mBtnActivateKey.Visibility;
            });
            Assert.Equal(ViewStates.Visible, progress);
            Assert.Equal(ViewStates.Gone, button);

            // Once the request fails, the progress layout is hidden again and the Activate button
            // is restored with its label.
            Assert.True(host.WaitFor(s => s.Contains("lblRequired TextView \"Connect to the internet to activate\""), 20000), host.Output);
            var screen = host.Screen();
            Assert.Equal("  btnActivateKey Button \"Activate\"", AppDriver.Line(screen, "btnActivateKey"));
            Assert.Contains("lylActivationProgress LinearLayout gone", screen);
            Assert.False(App(host).IsSharpActivated);
        }

        [Fact]
        public void Job5ConfigureHartShowsTrialTimeLeftAndExpiryLeadsToAuthentication()
        {
            using var host = AppDriver.AtSetupHart(AppDriver.Table());
            App(host).IsSharpTrialActivated = true;
            // The remaining time is set through reflection. A value of 2500 leaves under ten
            // seconds, so the expected text starts with 00:00:0.
            typeof(SharpApplication).GetProperty("TrialRemainingTimeInMs").SetValue(App(host), 2500L);
            // Picks the first short address, so the connect button leads on to ConfigureHART.
            host.Execute("item lsvShortAddress 0");
            host.Execute("click btnConnectHART");
            Assert.True(host.WaitFor(s => s.StartsWith("== ConfigureHART"), 10000), host.Output);
            Assert.True(host.WaitFor(s => AppDriver.Line(s, "txt_trial_remaining_time").Contains("\"00:00:0"), 5000), host.Output);
            Assert.DoesNotContain("lyl_Trial_Remaining_Time LinearLayout gone", host.Screen());

            // When the 2500 runs out, the app moves to AuthenticateSharp with a "Trial expired"
            // toast. There the trial registration option is hidden and the expired-trial layout is
            // shown.
            Assert.True(host.WaitFor(s => s.StartsWith("== AuthenticateSharp"), 10000), host.Output);
            Assert.Contains("toast: Trial expired", host.Output);
            var screen = host.Screen();
            Assert.Contains("lylGoToTrialRegistration LinearLayout gone", screen);
            Assert.DoesNotContain("lylTrialOptionExpired LinearLayout gone", screen);
        }

        [Fact]
        public void Job5SetupConnectionSendsAnExpiredTrialToAuthentication()
        {
            using var host = new HostSession(Table);
            host.StartActivity(typeof(SetupConnection));
            Assert.Contains("== SetupUsbConnection", host.Execute("click btn_select_usb_connection"));
            App(host).IsSharpTrialActivated = true;
            // A remaining time of 0 makes the trial already expired when the user goes back from
            // the USB setup screen.
            typeof(SharpApplication).GetProperty("TrialRemainingTimeInMs").SetValue(App(host), 0L);

            var back = host.Execute("back");
            // Going back shows the expiry toast and lands on AuthenticateSharp.
            Assert.Contains("toast: Your trial has expired", back);
            Assert.Contains("== AuthenticateSharp", back);
        }
    }
}
