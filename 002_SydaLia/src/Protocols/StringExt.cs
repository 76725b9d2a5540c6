/*
 * Adds Split overloads that keep the delimiter in the output by splitting at zero-width regex
 * lookarounds instead of removing it. The bool picks where the delimiter lands: true splits before
 * each delimiter so it starts the next piece, and false splits after it so it ends the previous
 * piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SydaLia.Protocols
{
    public static class StringExt
    {
        public static string[] Split(this string s, char c, Boolean after)
        {
            return s.Split(c, after, StringSplitOptions.None);
        }


        /// <summary>
        /// For "a,b,c" split on ',', true gives "a", ",b", ",c", and false gives "a,", "b,", "c".
        /// </summary>
        public static string[] Split(this string s, char c, Boolean after, StringSplitOptions o)
        {

            string delimiter = "";

            // Characters in this list have regex meaning and are escaped so they match literally.
            // A space becomes \s, so tabs and newlines split as well.
            if (c == '.' ||
               c == ',' ||
               c == '+' ||
               c == '-' ||
               c == '*' ||
               c == '(' ||
               c == ')' ||
               c == '[' ||
               c == ']' ||
               c == '{' ||
               c == '}' ||
               c == '|' ||
               c == '?' ||
               c == '\\')
                delimiter = @"\" + c;
            else if (c == ' ') delimiter = @"\s";
            else delimiter = c.ToString();

            // Only the None option returns the Regex.Split output untouched, empty entries
            // included.
            if (o == StringSplitOptions.None)
            {
                if (after)
                    return Regex.Split(s, "(?=" + delimiter + ")");
                return Regex.Split(s, "(?<=" + delimiter + ")");
            }
            else
            {
                List<String> result = new List<string>();

                if (after)
                    result.AddRange(Regex.Split(s, "(?=" + delimiter + ")"));
                else
                    result.AddRange(Regex.Split(s, "(?<=" + delimiter + ")"));

                result.Remove("");

                return result.ToArray();
            }
        }

        /// <summary>
        /// t is placed into the pattern unescaped, so it is read as a regular expression rather
        /// than as literal text.
        /// </summary>
        public static string[] Split(this string s, string t, bool after, StringSplitOptions o)
        {
            if (o == StringSplitOptions.None)
            {
                if (after)
                    return Regex.Split(s, "(?=" + t + ")");
                return Regex.Split(s, "(?<=" + t + ")");
            }
            else
            {
                List<String> result = new List<string>();

                if (after)
                    result.AddRange(Regex.Split(s, "(?=" + t + ")"));
                else
                    result.AddRange(Regex.Split(s, "(?<=" + t + ")"));

                result.Remove("");
                return result.ToArray();
            }
        }
    }
}
