// Stands in for Mono.Android's Android.Content.Res: Configuration (locale) and Resources (strings from Resources/values*/ XML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;
using Java.Util;

namespace Android.Content.Res
{
    public sealed class Configuration : Java.Lang.Object
    {
        internal Configuration(Locale locale)
        {
            Locale = locale;
        }

        public Locale Locale { get; set; }

        public void SetLocale(Locale loc)
        {
            Locale = loc;
        }

        internal Configuration Copy()
        {
            return new Configuration(Locale);
        }
    }

    public class Resources : Java.Lang.Object
    {
        private readonly Configuration configuration;
        private readonly DisplayMetrics displayMetrics = new DisplayMetrics();
        // The locale strings are looked up in: set when the Resources is made and by
        // UpdateConfiguration, not by changing Configuration in place (as on Android).
        private Locale lookupLocale;

        internal Resources(Configuration configuration)
        {
            this.configuration = configuration;
            lookupLocale = configuration.Locale;
        }

        public virtual Configuration Configuration
        {
            get { return configuration; }
        }

        public virtual DisplayMetrics DisplayMetrics
        {
            get { return displayMetrics; }
        }

        public virtual string GetString(int id)
        {
            var (kind, name) = AppRuntime.Resolve(id);
            // A non-string id raises ArgumentException here, and a name with no entry raises
            // KeyNotFoundException; Android raises Resources.NotFoundException in these cases.
            if (kind != "String")
                throw new ArgumentException("Resource id 0x" + id.ToString("x8") + " is not a string resource");
            var text = StringTable.Find(lookupLocale, name);
            if (text == null)
                throw new KeyNotFoundException("String resource not found: " + name);
            return text;
        }

        public virtual void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            // The metrics argument is ignored and only the locale is taken from config; Android
            // applies the whole configuration and the given display metrics.
            if (config != null)
            {
                configuration.Locale = config.Locale;
                lookupLocale = config.Locale;
            }
        }
    }

    // The <string> elements of Resources/values*/*.xml beside the assemblies (app's, then library's).
    internal static class StringTable
    {
        private static readonly Dictionary<string, Dictionary<string, string>> folders = new Dictionary<string, Dictionary<string, string>>();

        // Most specific folder first: values-pt-rBR, values-pt, values.
        internal static string Find(Locale locale, string name)
        {
            var candidates = new List<string>();
            if (locale != null && locale.Language != "")
            {
                if (locale.Country != "")
                    candidates.Add("values-" + locale.Language + "-r" + locale.Country);
                candidates.Add("values-" + locale.Language);
            }
            candidates.Add("values");
            foreach (var folder in candidates)
            {
                foreach (var root in AppRuntime.ResourceRoots)
                {
                    var table = Load(Path.Combine(root, folder));
                    if (table.TryGetValue(name, out var text))
                        return text;
                }
            }
            return null;
        }

        private static Dictionary<string, string> Load(string folder)
        {
            lock (folders)
            {
                if (folders.TryGetValue(folder, out var table))
                    return table;
                table = new Dictionary<string, string>();
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*.xml"))
                    {
                        foreach (var element in XDocument.Load(file).Root.Elements("string"))
                        {
                            var name = (string)element.Attribute("name");
                            if (name != null)
                                table[name] = Unescape(element.Value);
                        }
                    }
                }
                folders[folder] = table;
                return table;
            }
        }

        // Android's string rules: surrounding double quotes kept verbatim, backslash escapes.
        private static string Unescape(string value)
        {
            var text = value.Trim();
            // Only a value wholly enclosed in double quotes keeps its whitespace here; Android
            // also honours quoted runs inside a value and drops unescaped double quotes, which
            // this code keeps.
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2);
            else
                text = Regex.Replace(text, @"\s+", " ");
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    var next = text[++i];
                    switch (next)
                    {
                        case 'n':
                            result.Append('\n');
                            break;
                        case 't':
                            result.Append('\t');
                            break;
                        case 'u':
                            if (i + 4 < text.Length)
                            {
                                result.Append((char)Convert.ToInt32(text.Substring(i + 1, 4), 16));
                                i += 4;
                            }
                            break;
                        default:
                            result.Append(next);
                            break;
                    }
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
