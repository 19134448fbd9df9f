// Stand-in for I2 Localization (I2.Loc): language sources holding terms and their translations, and the LocalizationManager,
// which loads the game's global source from the data file src/Assets/Settings/I2Languages.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace I2.Loc
{
    public class LanguageData
    {
        public string Name;
    }

    public class TermData
    {
        public string Term;
        /// <summary>One translation per language of the source, in the source's language order.</summary>
        public string[] Languages = new string[0];
    }

    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        public int GetLanguageIndex(string languageName)
        {
            return mLanguages.FindIndex(l => l.Name == languageName);
        }

        public List<string> GetLanguages()
        {
            return mLanguages.ConvertAll(l => l.Name);
        }

        public TermData GetTermData(string term)
        {
            return mTerms.Find(t => t.Term == term);
        }

        /// <summary>The term's text in the current language; false when the term or its text there is missing.</summary>
        public bool TryGetTranslation(string term, out string translation)
        {
            translation = null;
            TermData data = GetTermData(term);
            int index = GetLanguageIndex(LocalizationManager.CurrentLanguage);
            if (data == null || index < 0 || index >= data.Languages.Length || string.IsNullOrEmpty(data.Languages[index]))
                return false;
            translation = data.Languages[index];
            return true;
        }
    }

    public static class LocalizationManager
    {
        public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();
        static string currentLanguage;

        /// <summary>The language in use; by default the first language of the sources. Setting an unknown one is ignored.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    UpdateSources();
                    currentLanguage = Sources[0].mLanguages.Count > 0 ? Sources[0].mLanguages[0].Name : "English";
                }
                return currentLanguage;
            }
            set
            {
                if (HasLanguage(value))
                    currentLanguage = value;
            }
        }

        /// <summary>Makes sure there is a source to hold terms: the game's global one, loaded as I2 loads it from the game's
        /// resources, here from Settings/I2Languages.json beside the program, when none was added.</summary>
        public static void UpdateSources()
        {
            if (Sources.Count > 0) return;
            var source = new LanguageSourceData();
            JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Settings", "I2Languages.json")), source);
            Sources.Add(source);
        }

        public static bool HasLanguage(string language, bool allowDiscartingRegion = true, bool initialize = true, bool skipDisabled = true)
        {
            if (initialize) UpdateSources();
            return Sources.Exists(s => s.GetLanguageIndex(language) >= 0);
        }

        /// <summary>Stand-in only: forgets every source and the current language (between tests).</summary>
        public static void Reset()
        {
            Sources.Clear();
            currentLanguage = null;
        }
    }
}
