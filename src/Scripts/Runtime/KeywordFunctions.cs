/*
 * Helpers that treat a List<KeyWord> as a keyword set: membership tests comparing with ==, adding
 * without duplicates, removing one occurrence and replacing the contents. The ref parameters are
 * changed in place and never reassigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public static class KeywordFunctions
    {
        public static bool ContainsKeyword(List<KeyWord> keywordsToCheck, KeyWord keyword)
        {
            foreach (var key in keywordsToCheck)
            {
                if (key == keyword)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when every keyword in keywords is found; it stops at the first missing one.
        /// Checking [A, B] against [A, C] finds A, misses C and returns false. An empty keywords
        /// list returns false because the flag starts false.
        /// </summary>
        public static bool ContainsKeywords(List<KeyWord> keywordsToCheck, List<KeyWord> keywords)
        {
            bool anyMismatches = false;
            for (int i = 0; i < keywords.Count; i++)
            {
                anyMismatches = ContainsKeyword(keywordsToCheck, keywords[i]);
                if (!anyMismatches)
                {
                    break;
                }
            }
            return anyMismatches;
        }

        /// <summary>
        /// True as soon as any one keyword in keywords is found; an empty keywords list returns
        /// false.
        /// </summary>
        public static bool ContainsAnyKeywords(List<KeyWord> keywordsToCheck, List<KeyWord> keywords)
        {
            for (int i = 0; i < keywords.Count; i++)
            {
                if (ContainsKeyword(keywordsToCheck, keywords[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds the keyword only if it isn't already present, so repeated calls never create
        /// duplicates.
        /// </summary>
        public static void AddKeyword(ref List<KeyWord> keyWordsToAddTo, KeyWord keywordToAdd)
        {
            bool skip = false;
            foreach(KeyWord key in keyWordsToAddTo)
            {
                if (keywordToAdd == key)
                {
                    skip = true;
                    break;
                }
            }

            if (!skip)
            {
                keyWordsToAddTo.Add(keywordToAdd);
            }
        }

        /// <summary>
        /// Scans from the end and removes only the last matching occurrence; earlier duplicates
        /// stay.
        /// </summary>
        public static void RemoveKeyword(ref List<KeyWord> keyWordsToRemoveFrom, KeyWord keyWordToRemove)
        {
            for (int i = keyWordsToRemoveFrom.Count - 1; i >= 0; i--)
            {
                if (keyWordsToRemoveFrom[i] == keyWordToRemove)
                {
                    keyWordsToRemoveFrom.RemoveAt(i);
                    return;
                }
            }
        }

        public static void SetKeyword(ref List<KeyWord> keyWordsToSetTo, KeyWord keywordToSet)
        {
            keyWordsToSetTo.Clear();
            keyWordsToSetTo.Add(keywordToSet);
        }

        public static void SetKeyword(ref List<KeyWord> keyWordsToSetTo, List<KeyWord> keywordsToSet)
        {
            // The copy matters when both arguments are the same list: without it, Clear would also
            // empty the source before AddRange.
            var keywordsCopy = new List<KeyWord>(keywordsToSet);
            keyWordsToSetTo.Clear();
            keyWordsToSetTo.AddRange(keywordsCopy);
        }
    }
    
}
