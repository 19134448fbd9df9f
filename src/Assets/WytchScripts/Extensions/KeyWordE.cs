/*
 * Converts keyword names to KeyWord objects from the Engine.Keywords table, and merges the layer
 * masks of a keyword list into one mask.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public static class KeyWordE
    {
        /// <summary>
        /// Returns null, not an empty list, when the keyword table is missing or empty. Null or
        /// empty names are skipped, and unknown names log a warning and are dropped, so the result
        /// can be shorter than the input.
        /// </summary>
        public static List<KeyWord> ToKeyWordList(this List<string> keywordNames)
        {
            if (Engine.Keywords == null)
            {
                Debug.LogError("Engine.Keywords is null");
                return null;
            }
            if (Engine.Keywords.Count == 0)
            {
                Debug.LogError("Engine not been initialized, something has gone wrong. Talk to Robin");
                return null;
            }

            List<KeyWord> keyWords = new List<KeyWord>();
            foreach (string keyWord in keywordNames)
            {
                if (!string.IsNullOrEmpty(keyWord))
                {
                    if (Engine.Keywords != null && Engine.Keywords.ContainsKey(keyWord))
                    {
                        keyWords.Add(Engine.Keywords[keyWord]);
                    }
                    else
                    {
                        Debug.LogWarning("Could not find a KeyWord with the name: " + keyWord);
                    }
                }
            }
            return keyWords;
        }

        /// <summary>
        /// Null entries are skipped, and an empty list gives mask 0.
        /// </summary>
        public static LayerMask ToLayerMask(this List<KeyWord> keyWords)
        {
            LayerMask mask = 0;
            foreach (KeyWord keyWord in keyWords)
            {
                if (keyWord == null) continue;

                for (int i = 0; i < 32; i++)
                {
                    // Bit i is set exactly when OR-ing it in leaves the mask unchanged. Copying
                    // every set bit ORs all the masks together, so 0b0101 and 0b0010 give 0b0111.
                    if (keyWord.LayerMask == (keyWord.LayerMask | (1 << i)))
                    {
                        mask |= (1 << i);
                    }
                }
            }
            return mask;
        }
    }
}
