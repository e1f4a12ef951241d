using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k
{
    public static class Helpers
    {
        /// <summary>
        /// A tile's number as shown: 512, 2K, 16K, 1M.
        /// </summary>
        public static string FormatGameNumber(this int number)
        {
            if (number < 1000)
                return number.ToString();
            if (number < 1000000)
                return number / 1000 + "K";
            return number / 1000000 + "M";
        }

        /// <summary>
        /// Seconds since 1970 on the device clock.
        /// </summary>
        public static double GetCurrentUnixTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        }

        /// <summary>
        /// 75 gives "1:15"; an hour or more gives "2:05:09".
        /// </summary>
        public static string FormatTimeWithMinutes(int seconds)
        {
            if (seconds >= 3600)
                return string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// The time left until a moment of the device clock, as FormatTimeWithMinutes prints it.
        /// </summary>
        public static string FormatTimeUntil(double timestamp)
        {
            return FormatTimeWithMinutes(Math.Max(0, (int)Math.Ceiling(timestamp - GetCurrentUnixTimestamp())));
        }

        /// <summary>
        /// The lines of a data file shipped inside the game (Texts.tsv, Missions.tsv, Words.tsv).
        /// </summary>
        public static IEnumerable<string> ReadResourceLines(string name)
        {
            using (var reader = new StreamReader(typeof(Helpers).Assembly.GetManifestResourceStream(name)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    yield return line;
            }
        }

        /// <summary>
        /// After the delay, counts the text up from one number to another over the duration.
        /// </summary>
        public static IEnumerator AnimRouletteNumberText(Text text, int from, int to, float duration, float delay,
            Action onDone = null, string format = "{0}")
        {
            text.text = string.Format(format, from);
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                text.text = string.Format(format, (int)Mathf.Lerp(from, to, time / duration));
                yield return null;
            }
            text.text = string.Format(format, to);
            onDone?.Invoke();
        }
    }

    public static class CurrencyHelper
    {
        public static string GetCurrencySymbol(string isoCode)
        {
            switch (isoCode)
            {
                case "USD": return "$";
                case "EUR": return "€";
                case "GBP": return "£";
                case "RUB": return "₽";
                case "JPY": return "¥";
                default: return isoCode + " ";
            }
        }
    }
}
