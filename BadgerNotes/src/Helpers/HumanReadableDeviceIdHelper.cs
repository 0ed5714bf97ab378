/*
 * Builds a six-character identifier from 29 characters (digits 1 to 9 and 20 consonants), each
 * picked with System.Random.
 */
using System;
using System.Text;

namespace BadgerNotes.Helpers
{
    public static class HumanReadableDeviceIdHelper
    {
        public static string GenerateHumanReadableDeviceId()
        {
            var chars = "123456789BCDFGHJKLMNPQRSTVXYZ";
            var rnd = new Random();
            var length = 6;
            var result = new StringBuilder(length);

            for (var i = 0; i < length; i++)
            {
                // Each position is drawn independently, so repeated characters can occur; there
                // are 29^6 = 594,823,321 possible results.
                _ = result.Append(chars[rnd.Next(chars.Length)]);
            }

            return result.ToString();
        }
    }
}
