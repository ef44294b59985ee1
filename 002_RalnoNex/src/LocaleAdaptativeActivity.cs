/*
 * Base activity that applies the locale saved in LocaleSetter to its context before the activity
 * is created, and offers HideKeyboard as an event handler that dismisses the soft keyboard.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;


namespace RalnoNex
{
    public class LocaleAdaptativeActivity : Activity
    {
        private InputMethodManager InputManager;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
        }


        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(LocaleSetter.SetContextLocaleToSavedLocale(@base));
        }

        public void HideKeyboard(object sender, System.EventArgs e)
        {
            // InputManager stays null until OnCreate runs, so the call is skipped before then;
            // with no focused view, a null window token is passed.
            InputManager?.HideSoftInputFromWindow(CurrentFocus?.WindowToken, HideSoftInputFlags.None);
        }
    }
}
