/*
 * Holds the current language and locale codes and a string table keyed by name. The table is
 * loaded from a per-language JSON file in the app data folder or, failing that, from the
 * Strings.json asset. Setting a language or locale writes both the field here and the matching
 * CoreApplication setting, and the getters fall back to that setting when the field is empty.
 * GetStringWithKey loads the table on first use and, for a key the table lacks, searches the
 * Strings.json asset directly. The remaining methods check for, hash or read these files for
 * callers.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Core
{
    using static Utilities;

    public class LocalisationService
    {
        /// <summary>
        /// Null until the first load; LoadLanguageDictionary afterwards clears and refills the same
        /// dictionary rather than replacing it.
        /// </summary>
        public Dictionary<string,string> dictLanguages { get; set; }

        public string CurrentLanguage;
        public string CurrentLocale;

        public LocalisationService()
        {
            AvailableLanguages = new List<Language>();
        }

        public class Language
        {
            public string Name { get; set; }
            public string ISO { get; set; }
            public string Active { get; set; }
            public string Locale { get; set; }
        }

        public List<LocalisationService.Language> AvailableLanguages;

        public void SetCurrentLanguage(string ISO)
        {
            CurrentLanguage = ISO;
            // The application object is taken from the global context, so this works without an
            // activity.
            CoreApplication app = (CoreApplication)Android.App.Application.Context;
            app.SettingsCurrentLanguage = ISO;            
        }

        public void SetCurrentLocale(string Locale)
        { 
            CurrentLocale = Locale;
            CoreApplication app = (CoreApplication)Android.App.Application.Context;
            app.SettingsCurrentLocale = Locale;           
        }

        /// <summary>
        /// Expects exactly five characters, such as "en-GB": characters 0–1 become the language
        /// ("en") and characters 3–4 the locale ("GB"). The separator at index 2 is not checked.
        /// Any other length only logs a message and changes nothing.
        /// </summary>
        public void SetCurrentLanguageAndLocale(string langAndLocale)
        { 
            if (langAndLocale.Length == 5)
            {
                string language = langAndLocale.Substring(0,2);
                SetCurrentLanguage(language);
                string locale = langAndLocale.Substring(3, 2);
                SetCurrentLocale(locale);
            }
            else
                ConsoleLog("SetCurrentLanguageAndLocale failed - string not formatted correctly");
        }

        public string GetCurrentLanguage()
        {
            CoreApplication app = (CoreApplication)Android.App.Application.Context;
            // The field wins over the stored setting. Either way the value is written back through
            // SetCurrentLanguage, so the field and the setting agree. With neither set, the result
            // is an empty string.
            if (!string.IsNullOrEmpty(CurrentLanguage))
            {
                SetCurrentLanguage(CurrentLanguage); 
                return CurrentLanguage;
            }
            else if (!string.IsNullOrEmpty(app.SettingsCurrentLanguage))
            {
                SetCurrentLanguage(app.SettingsCurrentLanguage);
                return app.SettingsCurrentLanguage;
            }
            else return String.Empty;
        }

        public string GetCurrentLocale()
        {
            CoreApplication app = (CoreApplication)Android.App.Application.Context;
            // Uses the same order as GetCurrentLanguage: the field, then the stored setting, then
            // an empty string.
            if (!string.IsNullOrEmpty(CurrentLocale))
            {
                SetCurrentLocale(CurrentLocale);
                return CurrentLocale;

            }
            else if (!string.IsNullOrEmpty(app.SettingsCurrentLocale))
            {
                SetCurrentLocale(app.SettingsCurrentLocale);
                return app.SettingsCurrentLocale;
            }
            else return String.Empty;
        }

        /*      Loads the Strings_<<ISO>>.json into memory     */
        public void LoadLanguageDictionary(CoreApplication app)
        {          
            if (dictLanguages == null)
                dictLanguages = new Dictionary<string, string>();
            
            ConsoleLog(dictLanguages.Count);
            // Clearing first means keys from a previously loaded language do not linger after a
            // switch.
            dictLanguages.Clear();
            ConsoleLog(dictLanguages.Count);

            // The file name takes the language code as GetLocalisedResources saved it, for example
            // Strings_en.json or Strings_pt-BR.json.
            string language = app.Localisation.GetCurrentLanguage();
            // An empty language code goes straight to the default asset.
            if (language != "")
            {
                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string languageFileName = System.IO.Path.Combine(folder, "Strings_" + language + ".json");

                // When the language file exists, only that file is loaded; keys it lacks are
                // served later by the Strings.json fallback in GetStringWithKey.
                if (System.IO.File.Exists(languageFileName))
                {
                    using (StreamReader sr = new StreamReader(languageFileName))
                    {
                        String fileJSON = sr.ReadToEnd();

                        // Values are cast to string, so the file is expected to be one flat object
                        // mapping names to text.
                        JObject json = JObject.Parse(fileJSON);

                        // iterate through each property in the JSON object
                        foreach (KeyValuePair<string, JToken> data in json)
                        {
                            dictLanguages[data.Key] = (string)data.Value;
                        }
                    }
                }
                else
                {
                    //Local Language JSON File Not Available. Loading Default Values
                    ConsoleLog("Language {0} file not present. Loading default file: Strings.json", language);
                    LoadDefaultLaguage(app);
                }
            }
            else
            {
                LoadDefaultLaguage(app);
            }
        }

        /// <summary>
        /// Fills the already cleared dictionary from the bundled Strings.json asset, so
        /// dictLanguages must exist first, as LoadLanguageDictionary ensures.
        /// </summary>
        private void LoadDefaultLaguage(CoreApplication app)
        {
            using (System.IO.Stream stream = app.Assets.Open("Strings.json"))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    String fileJSON = sr.ReadToEnd();
                    JObject json = JObject.Parse(fileJSON);

                    // iterate through each property in the JSON object
                    foreach (KeyValuePair<string, JToken> data in json)
                    {
                        dictLanguages[data.Key] = (string)data.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the key up in the loaded table; a miss re-reads and parses the whole Strings.json
        /// asset on each call. An absent or empty value there yields "string not found". Any
        /// exception, such as a missing asset or malformed JSON, yields "".
        /// </summary>
        public string GetStringWithKey(String key)
        {
            try
            {
                if (dictLanguages == null)
                {
                    CoreApplication app = (CoreApplication)Android.App.Application.Context;
                    LoadLanguageDictionary(app);
                }

                if (dictLanguages.ContainsKey(key))
                {
                    return dictLanguages[key];
                }
                else
                {
                    CoreApplication app = (CoreApplication)Android.App.Application.Context;
                    string retString = String.Empty;

                    using (System.IO.Stream stream = app.Assets.Open("Strings.json"))
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            String fileJSON = sr.ReadToEnd();
                            JObject json = JObject.Parse(fileJSON);

                            // iterate through each property in the JSON object
                            foreach (KeyValuePair<string, JToken> data in json)
                            {
                                if (data.Key == key)
                                {
                                    retString = (string)data.Value;
                                }
                            }
                        }
                    }

                    if (String.IsNullOrEmpty(retString))
                        retString = "string not found";
                    return retString;
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Checks the same path that LoadLanguageDictionary reads: Strings_&lt;ISO&gt;.json in the
        /// ApplicationData folder.
        /// </summary>
        public bool LanguageFileExists(String ISO)
        {
            bool bFileExists = false;
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string languageFileName = System.IO.Path.Combine(folder, "Strings_" + ISO + ".json");
            if (System.IO.File.Exists(languageFileName))
                bFileExists = true;
            return bFileExists;
        }

        /// <summary>
        /// Hashes the full text of the cached language file with Security.GetMd5Hash; returns an
        /// empty string when no such file exists.
        /// </summary>
        public String GetHashedCachedTranslation(String ISO)
        {
            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string languageFileName = System.IO.Path.Combine(folder, "Strings_" + ISO + ".json");
            string md5TranslateString = String.Empty;

            if (System.IO.File.Exists(languageFileName))
            {
                using (StreamReader sr = new StreamReader(languageFileName))
                {
                    String fileJSON = sr.ReadToEnd();
                    md5TranslateString = Security.GetMd5Hash(fileJSON);
                }
            }
            return md5TranslateString;
        }

        /// <summary>
        /// Returns the bundled Strings.json text unparsed; exceptions from opening the asset reach
        /// the caller.
        /// </summary>
        public String GetAssetsStringsAsJson()
        {
            CoreApplication app = (CoreApplication)Android.App.Application.Context;
            String fileJSON = String.Empty;

            using (System.IO.Stream stream = app.Assets.Open("Strings.json"))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    fileJSON = sr.ReadToEnd();
                }
            }
            return fileJSON;
        }
    }
}
