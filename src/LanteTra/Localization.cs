/*
 * Holds one flat table of localized strings loaded from text assets under Unity Resources and
 * looks them up by key. Files are parsed line by line into name-value pairs, with later keys
 * overwriting earlier ones. Loading another folder therefore merges into the same table unless
 * Clear is called first. Lookups that miss return a marker string and report a warning through
 * DevTools instead of failing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using LanteTra.Develop;
using UnityEngine;

namespace LanteTra
    {
    public static class Localization 
        {
        static Dictionary<string, string> localString;

        static string _prefix;
        /// <summary>
        /// Any stored value other than the two listed cases, including null before loading, reads
        /// as "en"; for example, "de" gives "en".
        /// </summary>
        public static string prefix
            {
            get {
                switch (_prefix)
                    {
                    case "ru":
                    case "en:":
                        break;
                    default:
                        return "en";
                    }
                return _prefix; }
            }

        /// <summary>
        /// On a miss, this reports a warning, logs a metric keyed by the raw stored prefix and the
        /// name, and returns "#UNDEF#". GetStringOrNull is the silent variant.
        /// </summary>
        public static string GetString(string name)
            {
            if (localString.ContainsKey(name)) return localString[name];
            DevTools.Report("Local string '" + name + "' undefined", string.Empty, ReportLevel.warning);

            Metrics.LogEvent("issue", new MetricEventParam("local", _prefix + "_" + name));

            return "#UNDEF#";
            }

        /// <summary>
        /// string.Format throws a FormatException when the template refers to more arguments than
        /// were given.
        /// </summary>
        public static string GetFormatetString(string templateName, params object[] obj)
            {
            if (localString.ContainsKey(templateName))
                {
                return string.Format(localString[templateName],obj);
                }
            DevTools.Report("Local template " + templateName + " undefined", string.Empty, ReportLevel.warning);
            return "#UNDEF#";
            }

        /// <summary>
        /// Same as the overload above, but numbers are formatted with the given NumberFormatInfo,
        /// for example its decimal separator.
        /// </summary>
        public static string GetFormatetString(string templateName, NumberFormatInfo format, params object[] obj)
            {
            if (localString.ContainsKey(templateName))
                {
                return string.Format(format, localString[templateName], obj);
                }
            DevTools.Report("Local template " + templateName + " undefined", string.Empty, ReportLevel.warning);
            return "#UNDEF#";
            }

        public static string GetStringOrNull(string name)
            {
            if (localString.ContainsKey(name)) return localString[name];

            return null;
            }

        public static bool StringExists(string name)
            {
            return localString.ContainsKey(name);
            }

        public static void Clear()
            {
            localString.Clear();
            }

        static Localization()
            {
            localString = new Dictionary<string, string>(300);
            }

        /// <summary>
        /// Sets the stored prefix and parses every text asset under the path, unloading each one
        /// after reading it.
        /// </summary>
        public static void ParceResourceFolder(string prefix, string path)
            {
            _prefix = prefix;
            TextAsset[] assets = Resources.LoadAll<TextAsset>(path);
            foreach (TextAsset a in assets)
                {
                ParceText(a.text);
                Resources.UnloadAsset(a);
                }
            }

        /// <summary>
        /// Unlike ParceResourceFolder, this leaves the stored prefix unchanged.
        /// </summary>
        public static void ParceResourceFile(string path)
            {
            TextAsset _asset = Resources.Load<TextAsset>(path);
            ParceText(_asset.text);
            Resources.UnloadAsset(_asset);
            }

        /// <summary>
        /// Each line is a key, a space, then its text: "title Hello" stores "Hello" under title,
        /// and a following "-&gt; world" appends to it, giving "Hello\nworld". Lines are skipped if
        /// they are shorter than three characters, start with '#', have no space after the first
        /// character, or have an empty or #undef value. A repeated key keeps its last value.
        /// </summary>
        private static void ParceText(string input)
            {
            // Splits on \n, \r\n or a lone \r, so files with any line ending parse alike.
            string[] rows = Regex.Split(input, "\r?\n|\r");
            string lastName = null;
            for (int i = 0; i < rows.Length; i++)
                {
                string value = rows[i];

                if (value.Length < 3 || value[0] == '#')
                    continue;
                // Only the first space separates the key; a line starting with a space gives index
                // 0 and is skipped.
                var separatorIndex = value.IndexOf(' ');
                if (separatorIndex <= 0)
                    continue;
                var name = value.Substring(0, separatorIndex);
                var local = value.Substring(separatorIndex).Trim();

                if (string.IsNullOrEmpty(local) || local == "#undef")
                    continue;

                // A continuation with no earlier key in this text is reported and dropped.
                if (name == "->")
                    {
                    if (lastName != null && localString.ContainsKey(lastName))
                        {
                        localString[lastName] =
                            localString[lastName] + '\n' + local;
                        }
                    else
                        {
                        DevTools.Report("Localization multyline error ", "Last name: " + lastName, ReportLevel.warning);
                        }
                    continue;
                    }
                localString[name] = local;
                lastName = name;
                }
            }
        }
    }
