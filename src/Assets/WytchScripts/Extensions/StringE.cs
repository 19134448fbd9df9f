/*
 * String helpers for cleaning object names, checking and stripping digits, formatting times, and
 * turning variable names into readable text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public static class StringE
    {
        public static string StripParentheses(this string str)
        {
            // Drops every "(Clone)" first. If the name still ends in ")", it cuts the last four
            // characters, so "Tree (1)" becomes "Tree".
            str = str.Replace("(Clone)", "");
            if (str.EndsWith(")"))
            {
                str = str.Remove(str.Length - 4);
            }
            return str;
        }

        /// <summary>
        /// An empty string returns true, because no character fails the check.
        /// </summary>
        public static bool IsAllDigits(this string str)
        {
            foreach (char c in str)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps every non-digit character in order, so "ab1c2" gives "abc".
        /// </summary>
        public static string GetAllCharsBeforeDigit(this string str)
        {
            string result = string.Empty;
            foreach (char c in str)
            {
                if (!char.IsDigit(c))
                {
                    result = result.Insert(result.Length, c.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// For example, 125.7 s gives minutes 2, leaves 5.7, and floors that to 5, producing
        /// "02:05".
        /// </summary>
        public static string ToMinutesSeconds(float timeInSeconds)
        {
            int minutes = Mathf.FloorToInt(timeInSeconds / 60);
            timeInSeconds -= minutes * 60;
            int seconds = Mathf.FloorToInt(timeInSeconds);

            return minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        /// <summary>
        /// A one-character string is fully uppercased, and an empty string comes back empty.
        /// </summary>
        public static string FirstLetterToUpper(this string str)
        {
            if (str == null)
                return null;

            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        //used by the secret menu, so it can show variable names nicely.
        public static string VariableNameToDisplayString(this string str)
        {
            if (str == null)
                return "";

            // Underscores become spaces, and a space is added at each lowercase-to-uppercase
            // boundary. For example, "moveSpeed_max" becomes "move Speed max". An inserted space
            // is not lowercase, so one boundary never gets two spaces.
            str = str.Replace("_", " ");
            // Iterate through the string and insert spaces before capital letters
            for (int i = 1; i < str.Length; i++)
            {
                if (char.IsLower(str[i - 1]) && char.IsUpper(str[i]))
                {
                    str = str.Insert(i, " ");
                }
            }

            return str;
        }
    }
}
