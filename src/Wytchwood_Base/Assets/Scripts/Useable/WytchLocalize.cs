/*
 * Static helpers around I2 Localization. Term lookups use the first language source, cached on
 * first use, with keys of the form "category/term". Switching language steps through the languages
 * of every source with wraparound, or applies a given name. Either way the name is stored in
 * preferences and Event_LanguageChanged is raised.
 */
using I2.Loc;
using MBEvents;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Wytchwood
{
    public static class WytchLocalize
    {
        public static MBEvent Event_LanguageChanged { get; } = new MBEvent();

        static LanguageSourceData _languageSource;
        public static LanguageSourceData LanguageSourceData
        {
            get
            {
                // UpdateSources runs before Sources[0] is read, and only on the first access.
                if ( _languageSource == null )
                {
                    LocalizationManager.UpdateSources();
                    _languageSource = LocalizationManager.Sources[0];
                }
                return _languageSource;
            }
        }

        public static bool IsNotEnglish()
        {
            return LocalizationManager.CurrentLanguage != "English";
        }

        public static bool TryGetTranslate( string key, string category, out string translated )
        {
            // Key "Apple" in category "Items" is looked up as "Items/Apple", and the out value is
            // "" when nothing is found.
            if ( LanguageSourceData.TryGetTranslation( category + "/" + key, out string translatedOut ) )
            {
                translated = translatedOut;
                return true;
            }
            else
            {
                translated = "";
                return false;
            }
        }
        /// <summary>
        /// Null or whitespace terms come back unchanged, and a missing translation falls back to
        /// the English text with a log message.
        /// </summary>
        public static string TranslateAndAddToTerms( this string term, string category, string english = null )
        {
            if ( string.IsNullOrWhiteSpace( term ) )
                return term;

            term = term.Trim().TrimEnd( new char[] { '\n', '\r' } );
            // The fallback text is taken before tags are stripped, so it keeps any markup.
            if ( english == null )
                english = term;

            if ( term.Contains( "<" ) && term.Contains( ">" ) )
            {
                // remove stuff inside < > brackets
                term = Regex.Replace( Regex.Replace( term, "<[^>]*>", "" ), " {2,}", " " );
            }

            string translatedOut;

            if ( LanguageSourceData.TryGetTranslation( category + "/" + term, out translatedOut ) )
            {
                // While English is active, the given English text is returned even though a
                // translation exists.
                if ( !IsNotEnglish() )
                {
                    return english;
                }
                return translatedOut;
            }
            Debug.Log( "Translation not found for: " + term + " - in category: " + category );

            return english;
        }
        public static void NextLanguage( int add )
        {
            List<string> allLanguages = new List<string>();
            int currentLanguage = -1;
            // Languages from all sources are concatenated in order, and a name found in several
            // sources matches at its last occurrence.
            for ( int i = 0; i < LocalizationManager.Sources.Count; i++ )
            {
                LanguageSourceData source = LocalizationManager.Sources[i];
                foreach ( var langName in source.GetLanguages() )
                {
                    if ( langName == LocalizationManager.CurrentLanguage )
                        currentLanguage = allLanguages.Count;

                    allLanguages.Add( langName );
                }

            }

            if ( currentLanguage == -1 )
            {
                Debug.LogError( "Unknown language active! " + LocalizationManager.CurrentLanguage );
                return;
            }

            currentLanguage += add;

            // The index wraps to an end rather than by modulo, e.g. with 5 languages, index 4 plus
            // 3 gives 0.
            if ( currentLanguage >= allLanguages.Count )
            {
                currentLanguage = 0;
            }
            else if ( currentLanguage < 0 )
            {
                currentLanguage = allLanguages.Count - 1;
            }

            ApplyLanguage( allLanguages[currentLanguage] );
        }
        public static void ApplyLanguage( string languangeName )
        {
            // An empty name selects English. An unknown name logs an error and leaves the language
            // unchanged, yet in both cases the given name is still saved and the event still
            // raised.
            if ( !string.IsNullOrEmpty( languangeName ) )
            {
                if ( LocalizationManager.HasLanguage( languangeName, true, true, true ) )
                {
                    LocalizationManager.CurrentLanguage = languangeName;
                }
                else
                {
                    Debug.LogError( "No Language Found: " + languangeName );
                }
            }
            else
            {
                LocalizationManager.CurrentLanguage = "English";
            }
            PreferencesManager.Data.Language = languangeName;
            Event_LanguageChanged.Run();
        }
    }
}
