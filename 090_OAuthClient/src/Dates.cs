/*
 * Turns date text into a DateValue by trying exact DateTime format patterns, and keeps a shared
 * FormatCache of patterns that matched before. ParseCore tries an explicit format first, then the
 * cache's linked list of earlier matches, then caller-supplied formats, then the cache's built-in
 * default list, and throws MIRORELException when nothing fits. A match found through ParseAny is
 * pushed to the front of the cache, so later text of the same shape matches during the cached
 * pass. A parsed DateValue exposes its year, month and day and compares by calendar day only.
 */
using System;
using System.Globalization;
using System.Threading;
using MelmeTro;

namespace OAuthClient
{
    internal class DateValue
    {
        private DateTime value;

        private DateValue(DateTime value)
        {
            this.value = value;
        }

        public static DateValue Parse(string text)
        {
            // Uses the current culture and the static shared cache, so a default pattern learned
            // by one Parse call is tried first by every later one.
            return DateValue.ParseCore(text, null, null, null, defaultCache);
        }

        public static DateValue FromDateTime(DateTime value)
        {
            return new DateValue(value);
        }

        /// <summary>
        /// The stages run cheapest-known first: learned patterns before the longer caller and
        /// default lists, whose matches feed the learned list.
        /// </summary>
        internal static DateValue ParseCore(string text, string format, string[] formats, CultureInfo culture, FormatCache cache)
        {
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            DateValue result;
            // The explicit pattern is tried only when Tk reports false for it; ParseExact throws
            // on a mismatch, so a failing explicit pattern ends the call here without trying any
            // other list.
            if (!StringUtil2.Tk(format))
            {
                if ((result = DateValue.ParseExact(text, format, culture)) != null)
                {
                    return result;
                }
            }
            if ((result = DateValue.ParseCached(text, cache, culture)) != null)
            {
                return result;
            }
            // Caller formats are searched before the defaults, and a match among them is pushed
            // into the cache.
            if (formats != null && formats.Length != 0)
            {
                if ((result = DateValue.ParseAny(text, formats, cache, culture)) != null)
                {
                    return result;
                }
            }
            // The default list is built once per cache and tried last; a match from it is also
            // pushed.
            var defaults = cache.GetFormats();
            if (defaults != null && defaults.Length != 0)
            {
                if ((result = DateValue.ParseAny(text, defaults, cache, culture)) != null)
                {
                    return result;
                }
            }
            throw new MIRORELException("", "Error parsing Date value [" + text + "].");
        }

        private static DateValue ParseExact(string text, string format, CultureInfo culture)
        {
            DateTime parsed;
            if (!DateValue.TryParse(text, format, culture, out parsed))
            {
                throw new MIRORELException("", "Error parsing Date value [" + text + "].");
            }
            return new DateValue(parsed);
        }

        private static DateValue ParseCached(string text, FormatCache cache, CultureInfo culture)
        {
            // Walks from the most recently pushed pattern back to the oldest and returns null, not
            // an exception, when none matches, so ParseCore can move on.
            for (FormatCache.FormatNode node = cache.GetHead(); node != null; node = node.Next)
            {
                string format = node.Format;
                DateTime parsed;
                if (DateValue.TryParse(text, format, culture, out parsed))
                {
                    return new DateValue(parsed);
                }
            }
            return null;
        }

        private static DateValue ParseAny(string text, string[] formats, FormatCache cache, CultureInfo culture)
        {
            string format = null;
            {
                DateTime parsed;
                for (int index = 0; formats != null && index < formats.Length; index++)
                {
                    format = formats[index];
                    if (DateValue.TryParse(text, format, culture, out parsed))
                    {
                        // Pushing the matching pattern lets ParseCached find it on the next call
                        // before any list is scanned.
                        cache.Push(format);
                        return new DateValue(parsed);
                    }
                }
            }
            return null;
        }

        private static bool TryParse(string text, string format, CultureInfo culture, out DateTime result)
        {
            // AssumeLocal makes text without zone information yield a DateTime of local kind; on
            // failure result holds the default DateTime.
            if (!DateTime.TryParseExact(text, format, culture, DateTimeStyles.AssumeLocal, out result))
            {
                return false;
            }
            return true;
        }

        public int Year()
        {
            return this.value.Year;
        }

        public int Month()
        {
            return this.value.Month;
        }

        public int Day()
        {
            return this.value.Day;
        }

        public virtual DateTime ToDateTime()
        {
            return this.value;
        }

        /// <summary>
        /// Orders by year, then month, then day, ignoring the time of day, so two values on the
        /// same date compare as 0.
        /// </summary>
        public int CompareTo(DateValue other)
        {
            if (this.Year() != other.Year())
            {
                if (this.Year() >= other.Year())
                {
                    return 1;
                }
                return -1;
            }
            if (this.Month() != other.Month())
            {
                if (this.Month() >= other.Month())
                {
                    return 1;
                }
                return -1;
            }
            // With year and month equal, days 5 and 1 give 1, days 1 and 5 give -1, and equal days
            // give 0.
            if (this.Day() >= other.Day())
            {
                if (this.Day() != other.Day())
                {
                    return 1;
                }
                return 0;
            }
            return -1;
        }

        public override string ToString()
        {
            // Includes the time portion in the current culture's default form, unlike CompareTo
            // which looks only at the date.
            return this.value.ToString();
        }

        public string Format(string format)
        {
            return this.value.ToString(format);
        }

        /// <summary>
        /// One cache for the whole process, shared by every Parse call, so learned patterns
        /// accumulate across callers.
        /// </summary>
        private static FormatCache defaultCache = new FormatCache();
    }

    internal sealed class FormatCache
    {
        /// <summary>
        /// Built lazily by GetFormats and then returned as the same array instance each time.
        /// </summary>
        private string[] formats;

        /// <summary>
        /// Newest pattern first; nodes are only ever added in front, never removed.
        /// </summary>
        private FormatCache.FormatNode head;

        public FormatCache()
        {
        }

        public FormatCache.FormatNode GetHead()
        {
            return this.head;
        }

        public string[] GetFormats()
        {
            // Fast path without taking the lock; the check is repeated inside the lock so only one
            // caller builds the array.
            if (this.formats != null)
            {
                return this.formats;
            }
            string[] Init;
            lock (this)
            {
                if (this.formats != null)
                {
                    Init = this.formats;
                    return Init;
                }
                this.formats = new string[]
				{
					"yyyy-MM-dd",
					"yyyyMMdd",
					"MM/dd/yy",
					"MM/dd/yyyy",
					"MMM dd, yyyy",
					"MMM dd yyyy",
					"yyyy-MM-dd z",
					"yyyy/MM/dd",
					"yyyy/MM/dd z",
					"MM-dd-yy",
					"MM-dd-yyyy",
					"d-MMM-yy",
					"EEE, dd MMM yyyy",
					"EEE, dd MMM yy",
					"EEE, d MMM yyyy",
					"EEE, d MMM yy",
					"EEE dd MMM yyyy",
					"EEE, dd MMM yy",
					"EEE, dd MMM yyyy",
					"dd MMM yy",
					"dd MMM yyyy",
					"EEE MMM d",
					"dd.MM.yyyy"
				};
                Init = this.formats;
            }
            
            return Init;
        }

        public void Push(string format)
        {
            // The lock keeps two concurrent pushes from both reading the old head and losing one
            // node.
            lock (this)
            {
                if (this.head == null)
                {
                    Interlocked.Exchange<FormatCache.FormatNode>(ref this.head, new FormatCache.FormatNode(format, null));
                }
                else
                {
                    Interlocked.Exchange<FormatCache.FormatNode>(ref this.head, new FormatCache.FormatNode(format, this.head));
                }
            }
        }

        /// <summary>
        /// Fields are readonly, so a walk begun from GetHead keeps seeing the chain as it was even
        /// while new nodes are pushed in front.
        /// </summary>
        public sealed class FormatNode
        {
            public readonly FormatNode Next;

            public readonly string Format;

            public FormatNode(string format, FormatNode next)
            {
                this.Format = format;
                this.Next = next;
            }
        }
    }
}
