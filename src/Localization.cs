/*
 * Loads key-value strings from one CSV file per content folder and serves them by key.
 * GetUserLanguage picks the language from a text file, and LoadLanguage reads each folder's
 * strings.csv for that language. Get returns the stored text or an "ERR: key" marker. Loading
 * reports problems in the log and, for bad lines, in a Yes/No message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace privalia
{
    public static class Localization
    {
        const string CSV_FILE = "strings.csv";
        const string STRINGS_DIR = "strings";
        const string DEFAULT_FILE = "default.txt";

        static Dictionary<string, string> stringDictionary;

        /// <summary>
        /// Any exception, including calling Trim on a null read, falls back to "en".
        /// </summary>
        public static string GetUserLanguage()
        {
            try
            {
                string path = Helpers.ContentPath(new string[] { "base", STRINGS_DIR, DEFAULT_FILE });
                string userLanguage = Helpers.GetFileContents(path);
                userLanguage = userLanguage.Trim();
                return userLanguage;
            }
            catch
            {
            }
            return "en";
        }

        /// <summary>
        /// Splits at the first comma only, so commas in the value are kept. Quotes and spaces are
        /// trimmed from both parts, and a literal backslash-n becomes a newline. Example: "greet",
        /// "Hi,\nthere" gives key greet and value Hi, newline, there. Returns false only when the
        /// line has no comma.
        /// </summary>
        static bool ProcessLine(string rawline, out string key, out string value)
        {
            key = string.Empty;
            value = string.Empty;

            int commaIndex = rawline.IndexOf(',');
            if (commaIndex < 0)
            {
                return false;
            }

            char[] charsToTrim = new char[] { (char)0x22 };
            try
            {
                key = rawline.Substring(0, commaIndex);
                key = key.Trim();
                key = key.Trim(charsToTrim);

                value = rawline.Remove(0, commaIndex + 1);
                value = value.Trim();
                value = value.Trim(charsToTrim);
                value = value.Replace("\\n", "\n");
            }
            catch
            {
                MessageBox.Show(string.Format("Problem loading localization line:\n\n{0}", rawline), "Localization error");
            }

            return true;
        }

        static void ShowGeneralError(string fullpath, string lang)
        {
            Helpers.WriteLog(string.Format("*** LocalizationManager: problem loading localization file: {0} Please verify {2}/{3} refers to a valid language (current: {1})", fullpath, lang, STRINGS_DIR, DEFAULT_FILE));
        }

        public static void LoadLanguage(string[] contentFolders, string lang)
        {
            Helpers.WriteLog(string.Format("LocalizationManager: loading language: {0}", lang));
            // The result of the private overload is ignored, so a missing file in one folder only
            // logs and the loop goes on.
            for (int i = 0; i < contentFolders.Length; i++)
            {
                string fullpath = Helpers.ContentPath(new string[] { contentFolders[i], STRINGS_DIR, lang, CSV_FILE });
                LoadLanguage(fullpath, lang);
            }
        }

        static bool LoadLanguage(string fullpath, string lang)
        {
            Helpers.WriteLog(string.Format("LocalizationManager: loading {0}", fullpath));

            string fileContents = Helpers.GetFileContents(fullpath);

            // Missing or blank files return before stringDictionary is touched.
            if (fileContents == null)
            {
                Helpers.WriteLog(string.Format("*** LocalizationManager: Cannot find localization file: {0}", fullpath));
                ShowGeneralError(fullpath, lang);
                return false;
            }

            fileContents = fileContents.Trim();
            if (fileContents.Length <= 0)
            {
                Helpers.WriteLog(string.Format("*** LocalizationManager: localization file is empty: {0}", fullpath));
                ShowGeneralError(fullpath, lang);
                return false;
            }

            // Each file that gets this far replaces stringDictionary with a fresh dictionary.
            stringDictionary = new Dictionary<string, string>();
            string[] lines = fileContents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < lines.Length; i++)
            {
                // Whitespace-only lines survive the split, become empty here and then fail
                // ProcessLine, so they raise the format prompt.
                lines[i] = lines[i].Trim();
                if (lines[i].StartsWith("//"))
                    continue;

                string key;
                string value;
                if (!ProcessLine(lines[i], out key, out value))
                {
                    string message = string.Format("Localization line is formatted incorrectly.\n\nCorrect format: \"key\",\"value\"\n\nProblem line: {0}\n\nDo you want to continue loading localization?", lines[i]);
                    Helpers.WriteLog(message);

                    DialogResult result = MessageBox.Show(message, "Localization error", MessageBoxButtons.YesNo);
                    // Answering No stops at this line and keeps the entries read so far.
                    if (result == DialogResult.No)
                    {
                        return false;
                    }
                }
                else
                {
                    // For a duplicate key the later line wins, and the replacement is logged.
                    if (stringDictionary.ContainsKey(key))
                    {
                        stringDictionary.Remove(key);
                        Helpers.WriteLog(string.Format("*** LocalizationManager: removing duplicate key: {0} in file: {1}", key, fullpath));
                    }
                    stringDictionary.Add(key, value);
                }
            }

            Helpers.WriteLog(string.Format("LocalizationManager: done loading strings ({0} strings).", stringDictionary.Count));
            return true;
        }

        // If there's some problem, just don't localize.
        public static string Get(string keyName)
        {
            // Null until a file loads. Both this case and a missing key give ERR: plus the key
            // name.
            if (stringDictionary == null)
            {
                return string.Format("ERR: {0}", keyName);
            }

            string outValue;
            if (stringDictionary.TryGetValue(keyName, out outValue))
            {
                return outValue;
            }
            return string.Format("ERR: {0}", keyName);
        }
    }
}
