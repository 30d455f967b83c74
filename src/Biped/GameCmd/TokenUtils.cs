/*
 * Splits a command line into tokens on spaces and tabs, keeping double-quoted text together as one
 * token. Tokenize skips whitespace, then hands each token to ParseQuoted or Parse. Both advance
 * the shared pos index past what they read.
 */
using System.Collections.Generic;

namespace Biped.GameCmd
{
    public class TokenUtils
    {
        private const int MaxTokens = 10000;
        private const string Delimiters = " \t";

        public static List<string> Tokenize(string input)
        {
            int pos = 0;
            // parse text between spaces and "
            List<string> tokens = new List<string>();
            int safetyNet = 0;

            // safetyNet caps the loop at MaxTokens iterations, so at most 10000 tokens are
            // returned and anything after that is dropped.
            while ((pos < input.Length) && (safetyNet++ < MaxTokens))
            {
                SkipWhite(input, ref pos);
                if (pos == input.Length)
                    break;
                if (input[pos] == '\"' && (pos == 0 || input[pos - 1] != '\\'))
                    tokens.Add(ParseQuoted(input, ref pos));
                else tokens.Add(Parse(input, ref pos));
            }
            return tokens;
        }

        public static void SkipWhite(string input, ref int pos)
        {
            while (pos < input.Length && Delimiters.IndexOf(input[pos]) > -1)
                pos++;
        }

        public static string ParseQuoted(string input, ref int pos)
        {
            // skip the "
            pos++;

            int start = pos;
            while (pos < input.Length)
            {
                // A quote preceded by a backslash does not close the token, and the backslash
                // stays in the text. An unterminated quote takes the rest of the line.
                if (input[pos] == '\"' && input[pos - 1] != '\\')
                {
                    // skip the "
                    pos++;
                    // pos is already past the closing quote, so the minus one leaves the quote
                    // out. An empty pair of quotes yields an empty token.
                    return input.Substring(start, pos - start - 1);
                }
                pos++;
            }
            return input.Substring(start);
        }

        public static string Parse(string input, ref int pos)
        {
            int start = pos;
            while (pos < input.Length)
            {
                // next char ends this token
                if (Delimiters.IndexOf(input[pos]) > -1)
                    return input.Substring(start, pos - start);
                pos++;
            }
            return input.Substring(start);
        }
    }
}
