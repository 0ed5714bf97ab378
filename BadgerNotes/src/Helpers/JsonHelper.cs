/*
 * Checks whether a string holds a JSON object or array. After trimming, it must be wrapped in
 * braces or brackets and also parse with Newtonsoft's JToken.Parse.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BadgerNotes.Helpers
{
    public static class JsonHelper
    {
        public static bool IsValidJson(string stringInput)
        {
            if (string.IsNullOrWhiteSpace(stringInput))
            {
                return false;
            }

            stringInput = stringInput.Trim();
            // Bare values such as 42, "text" or true are rejected here, even though JToken.Parse
            // would accept them.
            if ((stringInput.StartsWith("{") && stringInput.EndsWith("}")) || //For object
                (stringInput.StartsWith("[") && stringInput.EndsWith("]"))) //For array
            {
                // Any parse exception counts as invalid, so malformed input returns false instead
                // of throwing.
                try
                {
                    _ = JToken.Parse(stringInput);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
