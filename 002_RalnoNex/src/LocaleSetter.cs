/*
 * Holds the chosen language and country and applies them to an Android Context; activities call
 * SetContextLocaleToSavedLocale when their base context is attached.
 */
using Android.Content;
using Android.OS;
using Android.Content.Res;
using Java.Util;

namespace RalnoNex
{
    public static class LocaleSetter
    {
        public static string Language { get; set; } = "";
        public static string Country { get; set; } = "";

        public static Context SetContextLocaleToSavedLocale(Context context)
        {
            // If either value is empty the context is returned unchanged, so no locale is applied
            // until both have been set.
            if (Language == "" || Country == "")
                return context;

            return SetContextLocale(context, Language, Country);
        }

        public static Context SetContextLocale(Context activityContext, string language, string country)
        {
            var locale = new Locale(language, country);
            Locale.Default = locale;
            Resources resources = activityContext.Resources;
            Configuration configuration = resources.Configuration;
            // On JellyBean and older the existing resources are updated in place; on newer
            // versions a new configuration context is created, so callers must use the returned
            // context.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.JellyBean)
            {
                configuration.Locale = locale;
                resources.UpdateConfiguration(configuration, resources.DisplayMetrics);
            }
            else if (Build.VERSION.SdkInt > BuildVersionCodes.JellyBean)
            {
                configuration.SetLocale(locale);
                activityContext = activityContext.CreateConfigurationContext(configuration);
            }
            return activityContext;
        }
    }
}
