/*
 * Wraps one System.DateTime in a mutable value that parses text of many shapes, does calendar
 * arithmetic and formats with optional zone shifting. The static Parse methods hand the per-thread
 * instance from GetCurrent to ParseWithFallbacks, or first try an explicit format list with
 * numeric and ODATA keywords and then fall back to that same cascade. Exact-format successes are
 * remembered per thread under the input's length, so later inputs of that length try them early.
 * Formatting funnels into FormatWithTimeZone, and zone names resolve through FindTimeZone and the
 * IANA-to-Windows table the static constructor fills. The Add methods change the instance in
 * place.
 */
using System;
using System.Globalization;


namespace SqlFunctions
{
    public partial class DateValue
    {
        /// <summary>
        /// Interval codes read by the switch in DifferenceIn. Callers pass the raw int, and any
        /// value outside 0 to 8 reaches the throw at the end of DifferenceIn. The numbers serve
        /// only as case labels, so they just need to stay distinct from one another.
        /// </summary>
        private const int IntervalDay = 0;
        private const int IntervalHour = 1;
        private const int IntervalMinute = 2;
        private const int IntervalSecond = 3;
        private const int IntervalMillisecond = 4;
        private const int IntervalWeek = 5;
        private const int IntervalMonth = 6;
        private const int IntervalQuarter = 7;
        private const int IntervalYear = 8;

        /// <summary>
        /// The single wrapped value. The date getters read it, and every Add method replaces it
        /// with a new DateTime because DateTime is immutable. Its Kind (Local, Utc or Unspecified)
        /// travels with it and decides how ToUniversalTime, ToLocalTime and the z format specifier
        /// treat it later.
        /// </summary>
        private System.DateTime dateTime;
        /// <summary>
        /// Pattern used by ToString. It is also the substitute in FormatWithTimeZone when
        /// StringUtil2.ge accepts the format and forceUtc is false. The trailing zzz prints the
        /// signed offset as hours and minutes, for example +02:00.
        /// </summary>
        private static string defaultFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
        /// <summary>
        /// Substitute pattern when forceUtc is true. Z is not a .NET custom format specifier, so it
        /// is copied into the output as a literal character after the seconds.
        /// </summary>
        private static string defaultUtcFormat = "yyyy-MM-dd'T'HH:mm:ssZ";
        /// <summary>
        /// Caller-owned integer that SetTag stores and GetTag returns. It starts at 0 because int
        /// fields default to zero and no constructor sets it.
        /// </summary>
        private int tag;
        /// <summary>
        /// IANA (Olson) zone ids, including legacy aliases and short ids, paired with Windows zone
        /// ids. ResolveWindowsZone reads it when FindTimeZone cannot find an id directly. An id
        /// that the system rejects and that is absent from this table therefore ends in a
        /// LocalizedException.
        /// </summary>
        private static TypedHashtable<string, string> olsonToWindows = new TypedHashtable<string, string>();
        /// <summary>
        /// Reverse direction of olsonToWindows, with one representative IANA id per Windows id.
        /// Many IANA ids share a Windows id, so a round trip can land on a different id:
        /// Africa/Abidjan becomes Greenwich Standard Time, which comes back as Atlantic/Reykjavik.
        /// </summary>
        private static TypedHashtable<string, string> windowsToOlson = new TypedHashtable<string, string>();
        /// <summary>
        /// Alternative Windows zone names paired with the spelling used as a key in windowsToOlson,
        /// for example Coordinated Universal Time paired with UTC.
        /// </summary>
        private static TypedHashtable<string, string> windowsAliases = new TypedHashtable<string, string>();
        /// <summary>
        /// Zone abbreviations paired with offset strings made of a sign and four hhmm digits.
        /// NormalizeTimeZone looks abbreviations up here for inputs longer than 12 characters and
        /// swaps the matched text for the offset. This table is independent of olsonToWindows,
        /// which uses some of the same short names with other meanings.
        /// </summary>
        private static SynchronizedHashtable zoneAbbreviations = new SynchronizedHashtable();
        /// <summary>
        /// Per-thread instance returned by GetCurrent. [ThreadStatic] gives each thread its own
        /// slot that starts as null, so the null check in GetCurrent creates one instance per
        /// thread and needs no locking.
        /// </summary>
        [System.ThreadStatic]
        private static DateValue current = null;
        /// <summary>
        /// Per-thread map from an input string's length to the exact formats that have parsed
        /// strings of that length on this thread. CacheFormat adds to it and ParseWithFallbacks
        /// reads it. Nothing below removes entries, so a thread keeps what it has learned for as
        /// long as the thread lives.
        /// </summary>
        [System.ThreadStatic]
        protected static SynchronizedHashtable ThreadCache = null;
        /// <summary>
        /// Last-resort exact formats for ParseWithFallbacks. They are tried in array order against
        /// the caller's original text with the invariant culture, and the first that parses wins
        /// and is cached for that length. Order therefore decides between patterns that can fit the
        /// same text; for example, 05/03/24 fits MM/dd/yy and is read as month 5, day 3. The field
        /// is not readonly and arrays are mutable, so other code can edit the list for every thread
        /// at once.
        /// </summary>
        protected internal static string[] FallbackFormats = new string[] { "yyyyMMdd'T'HHmmss", "yyyy-MM-dd'T'HH:mm:ss zzzz", "yyyy-MM-dd'T'HH:mm:ss zzz", "yyyy-MM-dd'T'HH:mm:ss zz", "yyyy-MM-dd'T'HH:mm:ss z", "yyyy-MM-dd'T'HH:mm:sszzzz", "yyyy-MM-dd'T'HH:mm:sszzz", "yyyy-MM-dd'T'HH:mm:sszz", "yyyy-MM-dd'T'HH:mm:ssz", "yyyy-MM-dd'T'HH:mm:ss.fffzzzz", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd'T'HH:mm:ss.fffzz", "yyyy-MM-dd'T'HH:mm:ss.fffz", "yyyy-MM-dd'T'HH:mm:ss.fff", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HHmmss.fffzzzz", "yyyy-MM-dd'T'HHmmss.fffzzz", "yyyy-MM-dd'T'HHmmss.fffzz", "yyyy-MM-dd'T'HHmmss.fffz", "yyyy-MM-dd'T'HHmmss.fff", "yyyy-MM-dd'T'HH:mmzzzz", "yyyy-MM-dd'T'HH:mmzzz", "yyyy-MM-dd'T'HH:mmzz", "yyyy-MM-dd'T'HH:mmz", "yyyy-MM-dd'T'HH:mm", "yyyy-MM-dd hh:mm:ss a", "MM/dd/yy HH:mm:ss t", "MM/dd/yy HH:mm:ss", "MM/dd/yy HH:mm", "MM/dd/yy", "MM/dd/yyyy hh:mm:ss a", "MM/dd/yyyy HH:mm:ss t", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy HH:mm", "MM/dd/yyyy", "MMM dd, yyyy", "MMM dd yyyy", "MMM dd HH:mm", "MMM dd yyyy HH:mma", "MMM dd yyyy HH:mm a", "yyyy-MM-dd HH:mm:ss zzzz", "yyyy-MM-dd HH:mm:ss zzz", "yyyy-MM-dd HH:mm:ss zz", "yyyy-MM-dd HH:mm:ss z", "yyyy-MM-dd HH:mm:sszzzz", "yyyy-MM-dd HH:mm:sszzz", "yyyy-MM-dd HH:mm:sszz", "yyyy-MM-dd HH:mm:ssz", "yyyy-MM-dd HH:mm:ss.fffzzzz", "yyyy-MM-dd HH:mm:ss.fffzzz", "yyyy-MM-dd HH:mm:ss.fffzz", "yyyy-MM-dd HH:mm:ss.fffz", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HHmmss.fffzzzz", "yyyy-MM-dd HHmmss.fffzzz", "yyyy-MM-dd HHmmss.fffzz", "yyyy-MM-dd HHmmss.fffz", "yyyy-MM-dd HHmmss.fff", "yyyy-MM-dd HH:mmzzzz", "yyyy-MM-dd HH:mmzzz", "yyyy-MM-dd HH:mmzz", "yyyy-MM-dd HH:mmz", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy/MM/dd HH:mm:ss zzz", "yyyy/MM/dd HH:mm:sszzz", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd'T'HH:mm:ss zzz", "yyyy/MM/dd'T'HH:mm:sszzz", "yyyy/MM/dd'T'HH:mm:ss", "yyyy/MM/dd", "MM-dd-yy HH:mm:ss t", "MM-dd-yy HH:mm:ss", "MM-dd-yy hh:mmtt", "MM-dd-yy HH:mm", "MM-dd-yy", "MM-dd-yyyy hh:mm:ss a", "MM-dd-yyyy HH:mm:ss t", "MM-dd-yyyy HH:mm:ss", "MM-dd-yyyy HH:mm", "MM-dd-yyyy", "d-MMM-yy", "HH:mm:ss", "ddd, dd MMM yyyy HH:mm:ss.fffffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ffffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.fffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ffff zzzz", "ddd, dd MMM yyyy HH:mm:ss.fff zzzz", "ddd, dd MMM yyyy HH:mm:ss.ff zzzz", "ddd, dd MMM yyyy HH:mm:ss.f zzzz", "ddd, dd MMM yyyy HH:mm:ss.f zzz", "ddd, dd MMM yyyy HH:mm:ss.f zz", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss.fffffff zzzz", "ddd, dd MMM yy HH:mm:ss.ffffff zzzz", "ddd, dd MMM yy HH:mm:ss.fffff zzzz", "ddd, dd MMM yy HH:mm:ss.ffff zzzz", "ddd, dd MMM yy HH:mm:ss.fff zzzz", "ddd, dd MMM yy HH:mm:ss.fff zzz", "ddd, dd MMM yy HH:mm:ss.fff zz", "ddd, dd MMM yy HH:mm:ss.ff zzzz", "ddd, dd MMM yy HH:mm:ss.f zzzz", "ddd, dd MMM yy HH:mm:ss zzzz", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss.fffffff zzzz", "ddd, d MMM yyyy HH:mm:ss.ffffff zzzz", "ddd, d MMM yyyy HH:mm:ss.fffff zzzz", "ddd, d MMM yyyy HH:mm:ss.ffff zzzz", "ddd, d MMM yyyy HH:mm:ss.fff zzzz", "ddd, d MMM yyyy HH:mm:ss.fff zzz", "ddd, d MMM yyyy HH:mm:ss.fff zz", "ddd, d MMM yyyy HH:mm:ss.ff zzzz", "ddd, d MMM yyyy HH:mm:ss.f zzzz", "ddd, d MMM yyyy HH:mm:ss zzzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss.fffffff zzzz", "ddd, d MMM yy HH:mm:ss.ffffff zzzz", "ddd, d MMM yy HH:mm:ss.fffff zzzz", "ddd, d MMM yy HH:mm:ss.ffff zzzz", "ddd, d MMM yy HH:mm:ss.fff zzzz", "ddd, d MMM yy HH:mm:ss.fff zzz", "ddd, d MMM yy HH:mm:ss.fff zz", "ddd, d MMM yy HH:mm:ss.ff zzzz", "ddd, d MMM yy HH:mm:ss.f zzzz", "ddd, d MMM yy HH:mm:ss zzzz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss zz", "ddd dd MMM yyyy HH:mm:ss zzzz", "ddd dd MMM yyyy HH:mm:ss zzz", "ddd dd MMM yyyy HH:mm:ss zz", "ddd dd MMM yyyy HH:mm:ss z", "ddd dd MMM yyyy HH:mm:ss", "ddd, dd MMM yy HH:mm zzzz", "ddd, dd MMM yy HH:mm zzz", "ddd, dd MMM yy HH:mm zz", "ddd, dd MMM yy HH:mm z", "ddd, dd MMM yy HH:mm:ss zzzz", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzz", "ddd, dd MMM yyyy HH:mm:ss zz", "ddd, dd MMM yyyy HH:mm:ss z", "ddd, dd MMM yy HH:mm:ss zzz", "ddd, dd MMM yy HH:mm:ss zz", "ddd, dd MMM yy HH:mm:ss z", "ddd, dd MMM yy HH:mm:ss", "ddd, MMM dd yy HH:mm:ss zzz", "ddd, MMM dd yy HH:mm:ss zz", "ddd, MMM dd yy HH:mm:ss z", "ddd, MMM dd yy HH:mm:ss", "dd MMM yy HH:mm:ss zzz", "dd MMM yy HH:mm:ss zz", "dd MMM yy HH:mm:ss z", "dd MMM yy HH:mm zzzz", "dd MMM yy HH:mm zzz", "dd MMM yy HH:mm zz", "dd MMM yy HH:mm z", "dd MMM yyyy HH:mm:ss zzzz", "dd MMM yyyy HH:mm:ss zzz", "dd MMM yyyy HH:mm:ss zz", "dd MMM yyyy HH:mm:ss z", "dd MMM yyyy HH:mm zzzz", "dd MMM yyyy HH:mm zzz", "dd MMM yyyy HH:mm zz", "dd MMM yyyy HH:mm z", "EEE MMM d HH:mm:ss zzz yyyy", "dd.MM.yyyy" };

        //Map of Olson timezones to Windows timezones
        static DateValue()
        {
            // The static constructor runs once, before the first use of DateValue, and fills the
            // four lookup tables in sequence. No method below writes to these tables.
            olsonToWindows.Put("Africa/Abidjan", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Accra", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Addis_Ababa", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Algiers", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Asmara", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Asmera", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Bamako", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Bangui", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Banjul", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Bissau", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Blantyre", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Brazzaville", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Bujumbura", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Cairo", "Egypt Standard Time");
            olsonToWindows.Put("Africa/Casablanca", "Morocco Standard Time");
            olsonToWindows.Put("Africa/Ceuta", "Romance Standard Time");
            olsonToWindows.Put("Africa/Conakry", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Dakar", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Dar_es_Salaam", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Djibouti", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Douala", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/El_Aaiun", "Morocco Standard Time");
            olsonToWindows.Put("Africa/Freetown", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Gaborone", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Harare", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Johannesburg", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Juba", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Kampala", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Khartoum", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Kigali", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Kinshasa", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Lagos", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Libreville", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Lome", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Luanda", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Lubumbashi", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Lusaka", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Malabo", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Maputo", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Maseru", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Mbabane", "South Africa Standard Time");
            olsonToWindows.Put("Africa/Mogadishu", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Monrovia", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Nairobi", "E. Africa Standard Time");
            olsonToWindows.Put("Africa/Ndjamena", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Niamey", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Nouakchott", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Ouagadougou", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Porto-Novo", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Sao_Tome", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Timbuktu", "Greenwich Standard Time");
            olsonToWindows.Put("Africa/Tripoli", "Libya Standard Time");
            olsonToWindows.Put("Africa/Tunis", "W. Central Africa Standard Time");
            olsonToWindows.Put("Africa/Windhoek", "Namibia Standard Time");
            // Older alias ids such as America/Atka sit beside their current names, here
            // America/Adak, and resolve to the same Windows id.
            olsonToWindows.Put("America/Adak", "Aleutian Standard Time");
            olsonToWindows.Put("America/Anchorage", "Alaskan Standard Time");
            olsonToWindows.Put("America/Anguilla", "SA Western Standard Time");
            olsonToWindows.Put("America/Antigua", "SA Western Standard Time");
            olsonToWindows.Put("America/Araguaina", "Tocantins Standard Time");
            olsonToWindows.Put("America/Argentina/Buenos_Aires", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Catamarca", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/ComodRivadavia", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Cordoba", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Jujuy", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/La_Rioja", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Mendoza", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Rio_Gallegos", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Salta", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/San_Juan", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/San_Luis", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Tucuman", "Argentina Standard Time");
            olsonToWindows.Put("America/Argentina/Ushuaia", "Argentina Standard Time");
            olsonToWindows.Put("America/Aruba", "SA Western Standard Time");
            olsonToWindows.Put("America/Asuncion", "Paraguay Standard Time");
            olsonToWindows.Put("America/Atikokan", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Atka", "Aleutian Standard Time");
            olsonToWindows.Put("America/Bahia", "Bahia Standard Time");
            olsonToWindows.Put("America/Bahia_Banderas", "Central Standard Time (Mexico)");
            olsonToWindows.Put("America/Barbados", "SA Western Standard Time");
            olsonToWindows.Put("America/Belem", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Belize", "Central America Standard Time");
            olsonToWindows.Put("America/Blanc-Sablon", "SA Western Standard Time");
            olsonToWindows.Put("America/Boa_Vista", "SA Western Standard Time");
            olsonToWindows.Put("America/Bogota", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Boise", "Mountain Standard Time");
            olsonToWindows.Put("America/Buenos_Aires", "Argentina Standard Time");
            olsonToWindows.Put("America/Cambridge_Bay", "Mountain Standard Time");
            olsonToWindows.Put("America/Campo_Grande", "Central Brazilian Standard Time");
            olsonToWindows.Put("America/Cancun", "Eastern Standard Time (Mexico)");
            olsonToWindows.Put("America/Caracas", "Venezuela Standard Time");
            olsonToWindows.Put("America/Catamarca", "Argentina Standard Time");
            olsonToWindows.Put("America/Cayenne", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Cayman", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Chicago", "Central Standard Time");
            olsonToWindows.Put("America/Chihuahua", "Mountain Standard Time (Mexico)");
            olsonToWindows.Put("America/Coral_Harbour", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Cordoba", "Argentina Standard Time");
            olsonToWindows.Put("America/Costa_Rica", "Central America Standard Time");
            olsonToWindows.Put("America/Creston", "US Mountain Standard Time");
            olsonToWindows.Put("America/Cuiaba", "Central Brazilian Standard Time");
            olsonToWindows.Put("America/Curacao", "SA Western Standard Time");
            olsonToWindows.Put("America/Danmarkshavn", "UTC");
            olsonToWindows.Put("America/Dawson", "Pacific Standard Time");
            olsonToWindows.Put("America/Dawson_Creek", "US Mountain Standard Time");
            olsonToWindows.Put("America/Denver", "Mountain Standard Time");
            olsonToWindows.Put("America/Detroit", "Eastern Standard Time");
            olsonToWindows.Put("America/Dominica", "SA Western Standard Time");
            olsonToWindows.Put("America/Edmonton", "Mountain Standard Time");
            olsonToWindows.Put("America/Eirunepe", "SA Pacific Standard Time");
            olsonToWindows.Put("America/El_Spriravel", "Central America Standard Time");
            olsonToWindows.Put("America/Ensenada", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Fort_Wayne", "Eastern Standard Time");
            olsonToWindows.Put("America/Fort_Nelson", "US Mountain Standard Time");
            olsonToWindows.Put("America/Fortaleza", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Glace_Bay", "Atlantic Standard Time");
            olsonToWindows.Put("America/Godthab", "Greenland Standard Time");
            olsonToWindows.Put("America/Goose_Bay", "Atlantic Standard Time");
            olsonToWindows.Put("America/Grand_Turk", "Turks And Caicos Standard Time");
            olsonToWindows.Put("America/Grenada", "SA Western Standard Time");
            olsonToWindows.Put("America/Guadeloupe", "SA Western Standard Time");
            olsonToWindows.Put("America/Guatemala", "Central America Standard Time");
            olsonToWindows.Put("America/Guayaquil", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Guyana", "SA Western Standard Time");
            olsonToWindows.Put("America/Halifax", "Atlantic Standard Time");
            olsonToWindows.Put("America/Havana", "Cuba Standard Time");
            olsonToWindows.Put("America/Hermosillo", "US Mountain Standard Time");
            olsonToWindows.Put("America/Indiana/Indianapolis", "Eastern Standard Time");
            olsonToWindows.Put("America/Indiana/Knox", "Central Standard Time");
            olsonToWindows.Put("America/Indiana/Marengo", "US Eastern Standard Time");
            olsonToWindows.Put("America/Indiana/Petersburg", "Eastern Standard Time");
            olsonToWindows.Put("America/Indiana/Tell_City", "Central Standard Time");
            olsonToWindows.Put("America/Indiana/Vevay", "US Eastern Standard Time");
            olsonToWindows.Put("America/Indiana/Vincennes", "Eastern Standard Time");
            olsonToWindows.Put("America/Indiana/Winamac", "Eastern Standard Time");
            olsonToWindows.Put("America/Indianapolis", "US Eastern Standard Time");
            olsonToWindows.Put("America/Inuvik", "Mountain Standard Time");
            olsonToWindows.Put("America/Iqaluit", "Eastern Standard Time");
            olsonToWindows.Put("America/Jamaica", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Jujuy", "Argentina Standard Time");
            olsonToWindows.Put("America/Juneau", "Alaskan Standard Time");
            olsonToWindows.Put("America/Kentucky/Louisville", "Eastern Standard Time");
            olsonToWindows.Put("America/Kentucky/Monticello", "Eastern Standard Time");
            olsonToWindows.Put("America/Knox_IN", "Central America Standard Time");
            olsonToWindows.Put("America/Kralendijk", "SA Western Standard Time");
            olsonToWindows.Put("America/La_Paz", "SA Western Standard Time");
            olsonToWindows.Put("America/Lima", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Los_Angeles", "Pacific Standard Time");
            olsonToWindows.Put("America/Louisville", "Eastern Standard Time");
            olsonToWindows.Put("America/Lower_Princes", "SA Western Standard Time");
            olsonToWindows.Put("America/Maceio", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Managua", "Central America Standard Time");
            olsonToWindows.Put("America/Manaus", "SA Western Standard Time");
            olsonToWindows.Put("America/Marigot", "SA Western Standard Time");
            olsonToWindows.Put("America/Martinique", "SA Western Standard Time");
            olsonToWindows.Put("America/Matamoros", "Central Standard Time");
            olsonToWindows.Put("America/Mazatlan", "Mountain Standard Time (Mexico)");
            olsonToWindows.Put("America/Mendoza", "Argentina Standard Time");
            olsonToWindows.Put("America/Menominee", "Central Standard Time");
            olsonToWindows.Put("America/Merida", "Central Standard Time (Mexico)");
            olsonToWindows.Put("America/Metlakatla", "Alaskan Standard Time");
            olsonToWindows.Put("America/Mexico_City", "Central Standard Time (Mexico)");
            olsonToWindows.Put("America/Miquelon", "Saint Pierre Standard Time");
            olsonToWindows.Put("America/Moncton", "Atlantic Standard Time");
            olsonToWindows.Put("America/Monterrey", "Central Standard Time (Mexico)");
            olsonToWindows.Put("America/Montevideo", "Montevideo Standard Time");
            olsonToWindows.Put("America/Montreal", "Eastern Standard Time");
            olsonToWindows.Put("America/Montserrat", "SA Western Standard Time");
            olsonToWindows.Put("America/Nassau", "Eastern Standard Time");
            olsonToWindows.Put("America/New_York", "Eastern Standard Time");
            olsonToWindows.Put("America/Nipigon", "Eastern Standard Time");
            olsonToWindows.Put("America/Nome", "Alaskan Standard Time");
            olsonToWindows.Put("America/Noronha", "UTC-02");
            olsonToWindows.Put("America/North_Dakota/Beulah", "Central Standard Time");
            olsonToWindows.Put("America/North_Dakota/Center", "Central Standard Time");
            olsonToWindows.Put("America/North_Dakota/New_Salem", "Central Standard Time");
            olsonToWindows.Put("America/Ojinaga", "Mountain Standard Time");
            olsonToWindows.Put("America/Panama", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Pangnirtung", "Eastern Standard Time");
            olsonToWindows.Put("America/Paramaribo", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Phoenix", "US Mountain Standard Time");
            olsonToWindows.Put("America/Port-au-Prince", "Haiti Standard Time");
            olsonToWindows.Put("America/Port_of_Spain", "SA Western Standard Time");
            olsonToWindows.Put("America/Porto_Acre", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Porto_Velho", "SA Western Standard Time");
            olsonToWindows.Put("America/Puerto_Rico", "SA Western Standard Time");
            olsonToWindows.Put("America/Rainy_River", "Central Standard Time");
            olsonToWindows.Put("America/Rankin_Inlet", "Central Standard Time");
            olsonToWindows.Put("America/Recife", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Regina", "Canada Central Standard Time");
            olsonToWindows.Put("America/Resolute", "Central Standard Time");
            olsonToWindows.Put("America/Rio_Branco", "SA Pacific Standard Time");
            olsonToWindows.Put("America/Rosario", "Argentina Standard Time");
            olsonToWindows.Put("America/Santa_Isabel", "Pacific Standard Time (Mexico)");
            olsonToWindows.Put("America/Santarem", "SA Eastern Standard Time");
            olsonToWindows.Put("America/Santiago", "Pacific SA Standard Time");
            olsonToWindows.Put("America/Santo_Domingo", "SA Western Standard Time");
            olsonToWindows.Put("America/Sao_Paulo", "E. South America Standard Time");
            olsonToWindows.Put("America/Scoresbysund", "Azores Standard Time");
            olsonToWindows.Put("America/Shiprock", "US Mountain Standard Time");
            olsonToWindows.Put("America/Sitka", "Alaskan Standard Time");
            olsonToWindows.Put("America/St_Barthelemy", "SA Western Standard Time");
            olsonToWindows.Put("America/St_Johns", "Newfoundland Standard Time");
            olsonToWindows.Put("America/St_Kitts", "SA Western Standard Time");
            olsonToWindows.Put("America/St_Lucia", "SA Western Standard Time");
            olsonToWindows.Put("America/St_Thomas", "SA Western Standard Time");
            olsonToWindows.Put("America/St_Vincent", "SA Western Standard Time");
            olsonToWindows.Put("America/Swift_Current", "Canada Central Standard Time");
            olsonToWindows.Put("America/Tegucigalpa", "Central America Standard Time");
            olsonToWindows.Put("America/Thule", "Atlantic Standard Time");
            olsonToWindows.Put("America/Thunder_Bay", "Eastern Standard Time");
            olsonToWindows.Put("America/Tijuana", "Pacific Standard Time (Mexico)");
            olsonToWindows.Put("America/Toronto", "Eastern Standard Time");
            olsonToWindows.Put("America/Tortola", "SA Western Standard Time");
            olsonToWindows.Put("America/Vancouver", "Pacific Standard Time");
            olsonToWindows.Put("America/Virgin", "SA Western Standard Time");
            olsonToWindows.Put("America/Whitehorse", "Pacific Standard Time");
            olsonToWindows.Put("America/Winnipeg", "Central Standard Time");
            olsonToWindows.Put("America/Yakutat", "Alaskan Standard Time");
            olsonToWindows.Put("America/Yellowknife", "Mountain Standard Time");
            olsonToWindows.Put("Antarctica/Casey", "Central Pacific Standard Time");
            olsonToWindows.Put("Antarctica/Davis", "SE Asia Standard Time");
            olsonToWindows.Put("Antarctica/DumontDUrville", "West Pacific Standard Time");
            olsonToWindows.Put("Antarctica/Macquarie", "Central Pacific Standard Time");
            olsonToWindows.Put("Antarctica/Mawson", "West Asia Standard Time");
            olsonToWindows.Put("Antarctica/McMurdo", "New Zealand Standard Time");
            olsonToWindows.Put("Antarctica/Palmer", "Pacific SA Standard Time");
            olsonToWindows.Put("Antarctica/Rothera", "SA Eastern Standard Time");
            olsonToWindows.Put("Antarctica/South_Pole", "New Zealand Standard Time");
            olsonToWindows.Put("Antarctica/Syowa", "E. Africa Standard Time");
            olsonToWindows.Put("Antarctica/Vostok", "Central Asia Standard Time");
            olsonToWindows.Put("Arctic/Longyearbyen", "W. Europe Standard Time");
            olsonToWindows.Put("Asia/Aden", "Arab Standard Time");
            olsonToWindows.Put("Asia/Almaty", "Central Asia Standard Time");
            olsonToWindows.Put("Asia/Amman", "Jordan Standard Time");
            olsonToWindows.Put("Asia/Anadyr", "Russia Time Zone 11");
            olsonToWindows.Put("Asia/Aqtau", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Aqtobe", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Ashgabat", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Ashkhabad", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Atyrau", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Baghdad", "Arabic Standard Time");
            olsonToWindows.Put("Asia/Bahrain", "Arab Standard Time");
            olsonToWindows.Put("Asia/Baku", "Azerbaijan Standard Time");
            olsonToWindows.Put("Asia/Bangkok", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Barnaul", "Altai Standard Time");
            olsonToWindows.Put("Asia/Beirut", "Middle East Standard Time");
            olsonToWindows.Put("Asia/Bishkek", "Central Asia Standard Time");
            olsonToWindows.Put("Asia/Brunei", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Calcutta", "India Standard Time");
            olsonToWindows.Put("Asia/Chita", "Transbaikal Standard Time");
            olsonToWindows.Put("Asia/Choibalsan", "Ulaanbaatar Standard Time");
            olsonToWindows.Put("Asia/Chongqing", "Ulaanbaatar Standard Time");
            olsonToWindows.Put("Asia/Chungking", "Ulaanbaatar Standard Time");
            olsonToWindows.Put("Asia/Colombo", "Sri Lanka Standard Time");
            olsonToWindows.Put("Asia/Dacca", "Bangladesh Standard Time");
            olsonToWindows.Put("Asia/Damascus", "Syria Standard Time");
            olsonToWindows.Put("Asia/Dhaka", "Bangladesh Standard Time");
            olsonToWindows.Put("Asia/Dili", "Tokyo Standard Time");
            olsonToWindows.Put("Asia/Dubai", "Arabian Standard Time");
            olsonToWindows.Put("Asia/Dushanbe", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Gaza", "West Bank Standard Time");
            olsonToWindows.Put("Asia/Harbin", "China Standard Time");
            olsonToWindows.Put("Asia/Hebron", "West Bank Standard Time");
            olsonToWindows.Put("Asia/Ho_Chi_Minh", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Hong_Kong", "China Standard Time");
            olsonToWindows.Put("Asia/Hovd", "W. Mongolia Standard Time");
            olsonToWindows.Put("Asia/Irkutsk", "North Asia East Standard Time");
            olsonToWindows.Put("Asia/Istanbul", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Jakarta", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Jayapura", "Tokyo Standard Time");
            olsonToWindows.Put("Asia/Jerusalem", "Israel Standard Time");
            olsonToWindows.Put("Asia/Kabul", "Afghanistan Standard Time");
            olsonToWindows.Put("Asia/Kamchatka", "Russia Time Zone 11");
            olsonToWindows.Put("Asia/Karachi", "Pakistan Standard Time");
            olsonToWindows.Put("Asia/Kashgar", "China Standard Time");
            olsonToWindows.Put("Asia/Kathmandu", "Nepal Standard Time");
            olsonToWindows.Put("Asia/Katmandu", "Nepal Standard Time");
            olsonToWindows.Put("Asia/Khandyga", "Yakutsk Standard Time");
            olsonToWindows.Put("Asia/Kolkata", "India Standard Time");
            olsonToWindows.Put("Asia/Krasnoyarsk", "North Asia Standard Time");
            olsonToWindows.Put("Asia/Kuala_Lumpur", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Kuching", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Kuwait", "Arab Standard Time");
            olsonToWindows.Put("Asia/Macao", "China Standard Time");
            olsonToWindows.Put("Asia/Macau", "China Standard Time");
            olsonToWindows.Put("Asia/Magadan", "Magadan Standard Time");
            olsonToWindows.Put("Asia/Makassar", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Manila", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Muscat", "Arabian Standard Time");
            olsonToWindows.Put("Asia/Nicosia", "GTB Standard Time");
            olsonToWindows.Put("Asia/Novokuznetsk", "North Asia Standard Time");
            olsonToWindows.Put("Asia/Novosibirsk", "N. Central Asia Standard Time");
            olsonToWindows.Put("Asia/Omsk", "Omsk Standard Time");
            olsonToWindows.Put("Asia/Oral", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Phnom_Penh", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Pontianak", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Pyongyang", "North Korea Standard Time");
            olsonToWindows.Put("Asia/Qatar", "Arab Standard Time");
            olsonToWindows.Put("Asia/Qyzylorda", "Central Asia Standard Time");
            olsonToWindows.Put("Asia/Rangoon", "Myanmar Standard Time");
            olsonToWindows.Put("Asia/Riyadh", "Arab Standard Time");
            olsonToWindows.Put("Asia/Saigon", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Sakhalin", "Sakhalin Standard Time");
            olsonToWindows.Put("Asia/Samarkand", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Seoul", "Korea Standard Time");
            olsonToWindows.Put("Asia/Shanghai", "China Standard Time");
            olsonToWindows.Put("Asia/Singapore", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Srednekolymsk", "Russia Time Zone 10");
            olsonToWindows.Put("Asia/Taipei", "Taipei Standard Time");
            olsonToWindows.Put("Asia/Tashkent", "West Asia Standard Time");
            olsonToWindows.Put("Asia/Tbilisi", "Georgian Standard Time");
            olsonToWindows.Put("Asia/Tehran", "Iran Standard Time");
            olsonToWindows.Put("Asia/Tel_Aviv", "Israel Standard Time");
            olsonToWindows.Put("Asia/Thimbu", "Bangladesh Standard Time");
            olsonToWindows.Put("Asia/Thimphu", "Bangladesh Standard Time");
            olsonToWindows.Put("Asia/Tokyo", "Tokyo Standard Time");
            olsonToWindows.Put("Asia/Tomsk", "Tomsk Standard Time");
            olsonToWindows.Put("Asia/Ujung_Pandang", "Singapore Standard Time");
            olsonToWindows.Put("Asia/Ulaanbaatar", "Ulaanbaatar Standard Time");
            olsonToWindows.Put("Asia/Ulan_Bator", "Ulaanbaatar Standard Time");
            olsonToWindows.Put("Asia/Urumqi", "Central Asia Standard Time");
            olsonToWindows.Put("Asia/Ust-Nera", "Vladivostok Standard Time");
            olsonToWindows.Put("Asia/Vientiane", "SE Asia Standard Time");
            olsonToWindows.Put("Asia/Vladivostok", "Vladivostok Standard Time");
            olsonToWindows.Put("Asia/Yakutsk", "Yakutsk Standard Time");
            olsonToWindows.Put("Asia/Yekaterinburg", "Ekaterinburg Standard Time");
            olsonToWindows.Put("Asia/Yerevan", "Caucasus Standard Time");
            olsonToWindows.Put("Atlantic/Azores", "Azores Standard Time");
            olsonToWindows.Put("Atlantic/Bermuda", "Atlantic Standard Time");
            olsonToWindows.Put("Atlantic/Canary", "GMT Standard Time");
            olsonToWindows.Put("Atlantic/Cape_Verde", "Cape Verde Standard Time");
            olsonToWindows.Put("Atlantic/Faeroe", "GMT Standard Time");
            olsonToWindows.Put("Atlantic/Faroe", "GMT Standard Time");
            olsonToWindows.Put("Atlantic/Jan_Mayen", "Central Europe Standard Time");
            olsonToWindows.Put("Atlantic/Madeira", "GMT Standard Time");
            olsonToWindows.Put("Atlantic/Reykjavik", "Greenwich Standard Time");
            olsonToWindows.Put("Atlantic/South_Georgia", "UTC-02");
            olsonToWindows.Put("Atlantic/St_Helena", "Greenwich Standard Time");
            olsonToWindows.Put("Atlantic/Stanley", "SA Eastern Standard Time");
            olsonToWindows.Put("Australia/ACT", "E. Australia Standard Time");
            olsonToWindows.Put("Australia/Adelaide", "Cen. Australia Standard Time");
            olsonToWindows.Put("Australia/Brisbane", "E. Australia Standard Time");
            olsonToWindows.Put("Australia/Broken_Hill", "Cen. Australia Standard Time");
            olsonToWindows.Put("Australia/Canberra", "E. Australia Standard Time");
            olsonToWindows.Put("Australia/Currie", "Tasmania Standard Time");
            olsonToWindows.Put("Australia/Darwin", "AUS Central Standard Time");
            olsonToWindows.Put("Australia/Eucla", "Aus Central W. Standard Time");
            olsonToWindows.Put("Australia/Hobart", "Tasmania Standard Time");
            olsonToWindows.Put("Australia/LHI", "Lord Howe Standard Time");
            olsonToWindows.Put("Australia/Lindeman", "E. Australia Standard Time");
            olsonToWindows.Put("Australia/Lord_Howe", "Lord Howe Standard Time");
            olsonToWindows.Put("Australia/Melbourne", "AUS Eastern Standard Time");
            olsonToWindows.Put("Australia/NSW", "AUS Eastern Standard Time");
            olsonToWindows.Put("Australia/North", "AUS Central Standard Time");
            olsonToWindows.Put("Australia/Perth", "W. Australia Standard Time");
            olsonToWindows.Put("Australia/Queensland", "AUS Eastern Standard Time");
            olsonToWindows.Put("Australia/South", "AUS Central Standard Time");
            olsonToWindows.Put("Australia/Sydney", "AUS Eastern Standard Time");
            olsonToWindows.Put("Australia/Tasmania", "AUS Eastern Standard Time");
            olsonToWindows.Put("Australia/Victoria", "AUS Eastern Standard Time");
            olsonToWindows.Put("Australia/West", "W. Australia Standard Time");
            olsonToWindows.Put("Australia/Yancowinna", "AUS Central Standard Time");
            olsonToWindows.Put("Brazil/Acre", "SA Pacific Standard Time");
            olsonToWindows.Put("Brazil/DeNoronha", "UTC-02");
            olsonToWindows.Put("Brazil/East", "SA Eastern Standard Time");
            olsonToWindows.Put("Brazil/West", "SA Western Standard Time");
            // Short and POSIX-style ids such as CET and CST6CDT are keys too. FindTimeZone can
            // therefore resolve them through this table when the system does not recognise them
            // directly.
            olsonToWindows.Put("CET", "Central Europe Standard Time");
            olsonToWindows.Put("CST6CDT", "Central Standard Time");
            olsonToWindows.Put("Canada/Atlantic", "Atlantic Standard Time");
            olsonToWindows.Put("Canada/Central", "Central Standard Time");
            olsonToWindows.Put("Canada/East-Saskatchewan", "Central Standard Time");
            olsonToWindows.Put("Canada/Eastern", "Eastern Standard Time");
            olsonToWindows.Put("Canada/Mountain", "Mountain Standard Time");
            olsonToWindows.Put("Canada/Newfoundland", "Newfoundland Standard Time");
            olsonToWindows.Put("Canada/Pacific", "Pacific Standard Time");
            olsonToWindows.Put("Canada/Saskatchewan", "Central Standard Time");
            olsonToWindows.Put("Canada/Yukon", "Pacific Standard Time");
            olsonToWindows.Put("Chile/Continental", "Pacific Standard Time");
            olsonToWindows.Put("Chile/EasterIsland", "Pacific Standard Time");
            olsonToWindows.Put("Cuba", "Cuba Standard Time");
            olsonToWindows.Put("EET", "E. Europe Standard Time");
            olsonToWindows.Put("EST5EDT", "Eastern Standard Time");
            olsonToWindows.Put("Egypt", "Egypt Standard Time");
            olsonToWindows.Put("Eire", "Greenwich Standard Time");
            // Etc/GMT ids follow the IANA sign convention, where the sign is inverted relative to
            // ISO offsets. Etc/GMT+5 is five hours behind UTC, which is why it pairs with SA
            // Pacific Standard Time, and Etc/GMT-9 pairs with Tokyo Standard Time.
            olsonToWindows.Put("Etc/GMT", "UTC");
            olsonToWindows.Put("Etc/GMT+0", "Greenwich Standard Time");
            olsonToWindows.Put("Etc/GMT+1", "Cape Verde Standard Time");
            olsonToWindows.Put("Etc/GMT+10", "Hawaiian Standard Time");
            olsonToWindows.Put("Etc/GMT+11", "UTC-11");
            olsonToWindows.Put("Etc/GMT+12", "Dateline Standard Time");
            olsonToWindows.Put("Etc/GMT+2", "UTC-02");
            olsonToWindows.Put("Etc/GMT+3", "SA Eastern Standard Time");
            olsonToWindows.Put("Etc/GMT+4", "SA Western Standard Time");
            olsonToWindows.Put("Etc/GMT+5", "SA Pacific Standard Time");
            olsonToWindows.Put("Etc/GMT+6", "Central America Standard Time");
            olsonToWindows.Put("Etc/GMT+7", "US Mountain Standard Time");
            olsonToWindows.Put("Etc/GMT+8", "UTC-08");
            olsonToWindows.Put("Etc/GMT+9", "UTC-09");
            olsonToWindows.Put("Etc/GMT-0", "UTC-09");
            olsonToWindows.Put("Etc/GMT-1", "W. Central Africa Standard Time");
            olsonToWindows.Put("Etc/GMT-10", "West Pacific Standard Time");
            olsonToWindows.Put("Etc/GMT-11", "Central Pacific Standard Time");
            olsonToWindows.Put("Etc/GMT-12", "UTC+12");
            olsonToWindows.Put("Etc/GMT-13", "Tonga Standard Time");
            olsonToWindows.Put("Etc/GMT-14", "Line Islands Standard Time");
            olsonToWindows.Put("Etc/GMT-2", "South Africa Standard Time");
            olsonToWindows.Put("Etc/GMT-3", "E. Africa Standard Time");
            olsonToWindows.Put("Etc/GMT-4", "Arabian Standard Time");
            olsonToWindows.Put("Etc/GMT-5", "West Asia Standard Time");
            olsonToWindows.Put("Etc/GMT-6", "Central Asia Standard Time");
            olsonToWindows.Put("Etc/GMT-7", "SE Asia Standard Time");
            olsonToWindows.Put("Etc/GMT-8", "Singapore Standard Time");
            olsonToWindows.Put("Etc/GMT-9", "Tokyo Standard Time");
            olsonToWindows.Put("Etc/GMT0", "Greenwich Standard Time");
            olsonToWindows.Put("Etc/Greenwich", "Greenwich Standard Time");
            olsonToWindows.Put("Etc/UCT", "UTC");
            olsonToWindows.Put("Etc/Universal", "UTC");
            olsonToWindows.Put("Etc/Zulu", "UTC");
            olsonToWindows.Put("Europe/Amsterdam", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Andorra", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Astrakhan", "Astrakhan Standard Time");
            olsonToWindows.Put("Europe/Athens", "GTB Standard Time");
            olsonToWindows.Put("Europe/Belfast", "Greenwich Standard Time");
            olsonToWindows.Put("Europe/Belgrade", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/Berlin", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Bratislava", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/Brussels", "Romance Standard Time");
            olsonToWindows.Put("Europe/Bucharest", "GTB Standard Time");
            olsonToWindows.Put("Europe/Budapest", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/Busingen", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Chisinau", "E. Europe Standard Time");
            olsonToWindows.Put("Europe/Copenhagen", "Romance Standard Time");
            olsonToWindows.Put("Europe/Dublin", "GMT Standard Time");
            olsonToWindows.Put("Europe/Gibraltar", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Guernsey", "GMT Standard Time");
            olsonToWindows.Put("Europe/Helsinki", "FLE Standard Time");
            olsonToWindows.Put("Europe/Isle_of_Man", "GMT Standard Time");
            olsonToWindows.Put("Europe/Istanbul", "Turkey Standard Time");
            olsonToWindows.Put("Europe/Jersey", "GMT Standard Time");
            olsonToWindows.Put("Europe/Kaliningrad", "Kaliningrad Standard Time");
            olsonToWindows.Put("Europe/Kiev", "FLE Standard Time");
            olsonToWindows.Put("Europe/Kirov", "Russian Standard Time");
            olsonToWindows.Put("Europe/Lisbon", "GMT Standard Time");
            olsonToWindows.Put("Europe/Ljubljana", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/London", "GMT Standard Time");
            olsonToWindows.Put("Europe/Luxembourg", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Madrid", "Romance Standard Time");
            olsonToWindows.Put("Europe/Malta", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Mariehamn", "FLE Standard Time");
            olsonToWindows.Put("Europe/Minsk", "Belarus Standard Time");
            olsonToWindows.Put("Europe/Monaco", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Moscow", "Russian Standard Time");
            olsonToWindows.Put("Europe/Nicosia", "E. Europe Standard Time");
            olsonToWindows.Put("Europe/Oslo", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Paris", "Romance Standard Time");
            olsonToWindows.Put("Europe/Podgorica", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/Prague", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/Riga", "FLE Standard Time");
            olsonToWindows.Put("Europe/Rome", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Samara", "Russia Time Zone 3");
            olsonToWindows.Put("Europe/San_Marino", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Sarajevo", "Central European Standard Time");
            olsonToWindows.Put("Europe/Saratov", "Astrakhan Standard Time");
            olsonToWindows.Put("Europe/Simferopol", "Russian Standard Time");
            olsonToWindows.Put("Europe/Skopje", "Central European Standard Time");
            olsonToWindows.Put("Europe/Sofia", "FLE Standard Time");
            olsonToWindows.Put("Europe/Stockholm", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Tallinn", "FLE Standard Time");
            olsonToWindows.Put("Europe/Tirane", "Central Europe Standard Time");
            olsonToWindows.Put("Europe/Tiraspol", "E. Europe Standard Time");
            olsonToWindows.Put("Europe/Ulyanovsk", "Astrakhan Standard Time");
            olsonToWindows.Put("Europe/Uzhgorod", "FLE Standard Time");
            olsonToWindows.Put("Europe/Vaduz", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Vatican", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Vienna", "W. Europe Standard Time");
            olsonToWindows.Put("Europe/Vilnius", "FLE Standard Time");
            olsonToWindows.Put("Europe/Volgograd", "Russian Standard Time");
            olsonToWindows.Put("Europe/Warsaw", "Central European Standard Time");
            olsonToWindows.Put("Europe/Zagreb", "Central European Standard Time");
            olsonToWindows.Put("Europe/Zaporozhye", "FLE Standard Time");
            olsonToWindows.Put("Europe/Zurich", "W. Europe Standard Time");
            olsonToWindows.Put("GB", "Greenwich Standard Time");
            olsonToWindows.Put("GB-Eire", "Greenwich Standard Time");
            olsonToWindows.Put("GMT", "Greenwich Standard Time");
            olsonToWindows.Put("GMT0", "Greenwich Standard Time");
            olsonToWindows.Put("Greenwich", "Greenwich Standard Time");
            olsonToWindows.Put("Hongkong", "China Standard Time");
            olsonToWindows.Put("Iceland", "Greenwich Standard Time");
            olsonToWindows.Put("Indian/Antananarivo", "E. Africa Standard Time");
            olsonToWindows.Put("Indian/Chagos", "Central Asia Standard Time");
            olsonToWindows.Put("Indian/Christmas", "SE Asia Standard Time");
            olsonToWindows.Put("Indian/Cocos", "Myanmar Standard Time");
            olsonToWindows.Put("Indian/Comoro", "E. Africa Standard Time");
            olsonToWindows.Put("Indian/Kerguelen", "West Asia Standard Time");
            olsonToWindows.Put("Indian/Mahe", "Mauritius Standard Time");
            olsonToWindows.Put("Indian/Maldives", "West Asia Standard Time");
            olsonToWindows.Put("Indian/Mauritius", "Mauritius Standard Time");
            olsonToWindows.Put("Indian/Mayotte", "E. Africa Standard Time");
            olsonToWindows.Put("Indian/Reunion", "Mauritius Standard Time");
            olsonToWindows.Put("Iran", "Iran Standard Time");
            olsonToWindows.Put("Israel", "Israel Standard Time");
            olsonToWindows.Put("Jamaica", "Eastern Standard Time");
            olsonToWindows.Put("Japan", "Tokyo Standard Time");
            olsonToWindows.Put("Kwajalein", "UTC+12");
            olsonToWindows.Put("Libya", "E. Europe Standard Time");
            olsonToWindows.Put("MST7MDT", "Mountain Standard Time");
            olsonToWindows.Put("Mexico/BajaNorte", "Pacific Standard Time");
            olsonToWindows.Put("Mexico/BajaSur", "Mountain Standard Time");
            olsonToWindows.Put("Mexico/General", "Central Standard Time (Mexico)");
            olsonToWindows.Put("NZ", "New Zealand Standard Time");
            olsonToWindows.Put("NZ-CHAT", "Chatham Islands Standard Time");
            olsonToWindows.Put("Navajo", "Mountain Standard Time");
            olsonToWindows.Put("PRC", "China Standard Time");
            olsonToWindows.Put("Pacific/Apia", "Samoa Standard Time");
            olsonToWindows.Put("Pacific/Auckland", "New Zealand Standard Time");
            olsonToWindows.Put("Pacific/Bougainville", "Bougainville Standard Time");
            olsonToWindows.Put("Pacific/Chatham", "Chatham Islands Standard Time");
            olsonToWindows.Put("Pacific/Chuuk", "West Pacific Standard Time");
            olsonToWindows.Put("Pacific/Easter", "Easter Island Standard Time");
            olsonToWindows.Put("Pacific/Efate", "Central Pacific Standard Time");
            olsonToWindows.Put("Pacific/Enderbury", "Tonga Standard Time");
            olsonToWindows.Put("Pacific/Fakaofo", "Tonga Standard Time");
            olsonToWindows.Put("Pacific/Fiji", "Fiji Standard Time");
            olsonToWindows.Put("Pacific/Funafuti", "UTC+12");
            olsonToWindows.Put("Pacific/Galapagos", "Central America Standard Time");
            olsonToWindows.Put("Pacific/Gambier", "UTC-09");
            olsonToWindows.Put("Pacific/Guadalcanal", "Central Pacific Standard Time");
            olsonToWindows.Put("Pacific/Guam", "West Pacific Standard Time");
            olsonToWindows.Put("Pacific/Honolulu", "Hawaiian Standard Time");
            olsonToWindows.Put("Pacific/Johnston", "Hawaiian Standard Time");
            olsonToWindows.Put("Pacific/Kiritimati", "Line Islands Standard Time");
            olsonToWindows.Put("Pacific/Kosrae", "Central Pacific Standard Time");
            olsonToWindows.Put("Pacific/Kwajalein", "UTC+12");
            olsonToWindows.Put("Pacific/Majuro", "UTC+12");
            olsonToWindows.Put("Pacific/Marquesas", "Marquesas Standard Time");
            olsonToWindows.Put("Pacific/Midway", "UTC-11");
            olsonToWindows.Put("Pacific/Nauru", "UTC+12");
            olsonToWindows.Put("Pacific/Niue", "UTC-11");
            olsonToWindows.Put("Pacific/Norfolk", "Norfolk Standard Time");
            olsonToWindows.Put("Pacific/Noumea", "Central Pacific Standard Time");
            olsonToWindows.Put("Pacific/Pago_Pago", "UTC-11");
            olsonToWindows.Put("Pacific/Palau", "Tokyo Standard Time");
            olsonToWindows.Put("Pacific/Pitcairn", "UTC-08");
            olsonToWindows.Put("Pacific/Pohnpei", "Central Pacific Standard Time");
            olsonToWindows.Put("Pacific/Ponape", "Central Pacific Standard Time");
            olsonToWindows.Put("Pacific/Port_Moresby", "West Pacific Standard Time");
            olsonToWindows.Put("Pacific/Rarotonga", "Hawaiian Standard Time");
            olsonToWindows.Put("Pacific/Saipan", "West Pacific Standard Time");
            olsonToWindows.Put("Pacific/Samoa", "UTC-11");
            olsonToWindows.Put("Pacific/Tahiti", "Hawaiian Standard Time");
            olsonToWindows.Put("Pacific/Tarawa", "UTC+12");
            olsonToWindows.Put("Pacific/Tongatapu", "Tonga Standard Time");
            olsonToWindows.Put("Pacific/Truk", "West Pacific Standard Time");
            olsonToWindows.Put("Pacific/Wake", "UTC+12");
            olsonToWindows.Put("Pacific/Wallis", "UTC+12");
            olsonToWindows.Put("Pacific/Yap", "West Pacific Standard Time");
            olsonToWindows.Put("PST8PDT", "Pacific Standard Time");
            olsonToWindows.Put("Poland", "Central European Standard Time");
            olsonToWindows.Put("Portugal", "GMT Standard Time");
            olsonToWindows.Put("ROK", "Korea Standard Time");
            olsonToWindows.Put("Singapore", "Singapore Standard Time");
            olsonToWindows.Put("SystemV/AST4", "Atlantic Standard Time");
            olsonToWindows.Put("SystemV/AST4ADT", "Atlantic Standard Time");
            olsonToWindows.Put("SystemV/CST6", "Central Standard Time");
            olsonToWindows.Put("SystemV/CST6CDT", "Central Standard Time");
            olsonToWindows.Put("SystemV/EST5", "Eastern Standard Time");
            olsonToWindows.Put("SystemV/EST5EDT", "Eastern Standard Time");
            olsonToWindows.Put("SystemV/HST10", "Hawaiian Standard Time");
            olsonToWindows.Put("SystemV/MST7", "Mountain Standard Time");
            olsonToWindows.Put("SystemV/MST7MDT", "Mountain Standard Time");
            olsonToWindows.Put("SystemV/PST8", "Pacific Standard Time");
            olsonToWindows.Put("SystemV/PST8PDT", "Pacific Standard Time");
            olsonToWindows.Put("SystemV/YST9", "Alaskan Standard Time");
            olsonToWindows.Put("SystemV/YST9YDT", "Alaskan Standard Time");
            olsonToWindows.Put("Turkey", "Turkey Standard Time");
            olsonToWindows.Put("UCT", "UTC");
            olsonToWindows.Put("US/Alaska", "Alaskan Standard Time");
            olsonToWindows.Put("US/Aleutian", "Aleutian Standard Time");
            olsonToWindows.Put("US/Arizona", "Mountain Standard Time");
            olsonToWindows.Put("US/Central", "Central Standard Time");
            olsonToWindows.Put("US/East-Indiana", "Eastern Standard Time");
            olsonToWindows.Put("US/Eastern", "Eastern Standard Time");
            olsonToWindows.Put("US/Hawaii", "Hawaiian Standard Time");
            olsonToWindows.Put("US/Indiana-Starke", "Central Standard Time");
            olsonToWindows.Put("US/Michigan", "Eastern Standard Time");
            olsonToWindows.Put("US/Mountain", "Mountain Standard Time");
            olsonToWindows.Put("US/Pacific", "Pacific Standard Time");
            olsonToWindows.Put("US/Pacific-New", "Pacific Standard Time");
            olsonToWindows.Put("US/Samoa", "Samoa Standard Time");
            olsonToWindows.Put("UTC", "UTC");
            olsonToWindows.Put("Universal", "UTC");
            olsonToWindows.Put("W-SU", "Russian Standard Time");
            olsonToWindows.Put("WET", "W. Europe Standard Time");
            olsonToWindows.Put("Zulu", "UTC");
            // Three- and four-letter ids such as PST and SAST follow. ResolveWindowsZone matches
            // them by exact key, and they are separate from the abbreviation offsets that parsing
            // uses.
            olsonToWindows.Put("EST", "Eastern Standard Time");
            olsonToWindows.Put("HST", "Hawaiian Standard Time");
            olsonToWindows.Put("MST", "Mountain Standard Time");
            olsonToWindows.Put("ACT", "Central Standard Time");
            olsonToWindows.Put("AET", "Eastern Standard Time");
            olsonToWindows.Put("AGT", "Argentina Standard Time");
            olsonToWindows.Put("ART", "E. Europe Standard Time");
            olsonToWindows.Put("AST", "Alaskan Standard Time");
            olsonToWindows.Put("BET", "E. South America Standard Time");
            olsonToWindows.Put("BST", "Bangladesh Standard Time");
            olsonToWindows.Put("CAT", "W. Central Africa Standard Time");
            olsonToWindows.Put("CNT", "Newfoundland Standard Time");
            olsonToWindows.Put("CST", "Central Standard Time");
            olsonToWindows.Put("CTT", "China Standard Time");
            olsonToWindows.Put("EAT", "E. Africa Standard Time");
            olsonToWindows.Put("ECT", "Central European Standard Time");
            olsonToWindows.Put("IET", "Eastern Standard Time");
            olsonToWindows.Put("IST", "India Standard Time");
            olsonToWindows.Put("JST", "Tokyo Standard Time");
            olsonToWindows.Put("MIT", "Samoa Standard Time");
            olsonToWindows.Put("NET", "Caucasus Standard Time");
            olsonToWindows.Put("NST", "New Zealand Standard Time");
            olsonToWindows.Put("PLT", "Pakistan Standard Time");
            olsonToWindows.Put("PNT", "Mountain Standard Time");
            olsonToWindows.Put("PRT", "Atlantic Standard Time");
            olsonToWindows.Put("PST", "Pacific Standard Time");
            olsonToWindows.Put("SST", "Central Pacific Standard Time");
            olsonToWindows.Put("SAST", "South Africa Standard Time");
            olsonToWindows.Put("VST", "SE Asia Standard Time");


            //Reverse Map for Windowtimezone to java timezone
            windowsToOlson.Put("Afghanistan Standard Time", "Asia/Kabul");
            windowsToOlson.Put("Alaskan Standard Time", "America/Anchorage");
            windowsToOlson.Put("Aleutian Standard Time", "America/Adak");
            windowsToOlson.Put("Altai Standard Time", "Asia/Barnaul");
            windowsToOlson.Put("Arab Standard Time", "Asia/Riyadh");
            windowsToOlson.Put("Arabian Standard Time", "Asia/Dubai");
            windowsToOlson.Put("Arabic Standard Time", "Asia/Baghdad");
            windowsToOlson.Put("Argentina Standard Time", "America/Buenos_Aires");
            windowsToOlson.Put("Astrakhan Standard Time", "Europe/Astrakhan");
            windowsToOlson.Put("Atlantic Standard Time", "America/Halifax");
            windowsToOlson.Put("AUS Central Standard Time", "Australia/Darwin");
            windowsToOlson.Put("Aus Central W. Standard Time", "Australia/Eucla");
            windowsToOlson.Put("AUS Eastern Standard Time", "Australia/Sydney");
            windowsToOlson.Put("Azerbaijan Standard Time", "Asia/Baku");
            windowsToOlson.Put("Azores Standard Time", "Atlantic/Azores");
            windowsToOlson.Put("Bahia Standard Time", "America/Bahia");
            windowsToOlson.Put("Bangladesh Standard Time", "Asia/Dhaka");
            windowsToOlson.Put("Belarus Standard Time", "Europe/Minsk");
            windowsToOlson.Put("Bougainville Standard Time", "Pacific/Bougainville");
            windowsToOlson.Put("Canada Central Standard Time", "America/Regina");
            windowsToOlson.Put("Cape Verde Standard Time", "Atlantic/Cape_Verde");
            windowsToOlson.Put("Caucasus Standard Time", "Asia/Yerevan");
            windowsToOlson.Put("Cen. Australia Standard Time", "Australia/Adelaide");
            windowsToOlson.Put("Central America Standard Time", "America/Guatemala");
            windowsToOlson.Put("Central Asia Standard Time", "Asia/Almaty");
            windowsToOlson.Put("Central Brazilian Standard Time", "America/Cuiaba");
            windowsToOlson.Put("Central Europe Standard Time", "Europe/Budapest");
            windowsToOlson.Put("Central European Standard Time", "Europe/Warsaw");
            windowsToOlson.Put("Central Pacific Standard Time", "Pacific/Guadalcanal");
            windowsToOlson.Put("Central Standard Time (Mexico)", "America/Mexico_City");
            windowsToOlson.Put("Central Standard Time", "America/Chicago");
            windowsToOlson.Put("Chatham Islands Standard Time", "Pacific/Chatham");
            windowsToOlson.Put("China Standard Time", "Asia/Shanghai");
            windowsToOlson.Put("Cuba Standard Time", "America/Havana");
            windowsToOlson.Put("Dateline Standard Time", "Etc/GMT+12");
            windowsToOlson.Put("E. Africa Standard Time", "Africa/Nairobi");
            windowsToOlson.Put("E. Australia Standard Time", "Australia/Brisbane");
            windowsToOlson.Put("E. Europe Standard Time", "Europe/Chisinau");
            windowsToOlson.Put("E. South America Standard Time", "America/Sao_Paulo");
            windowsToOlson.Put("Easter Island Standard Time", "Pacific/Easter");
            windowsToOlson.Put("Eastern Standard Time (Mexico)", "America/Cancun");
            windowsToOlson.Put("Eastern Standard Time", "America/New_York");
            windowsToOlson.Put("Egypt Standard Time", "Africa/Cairo");
            windowsToOlson.Put("Ekaterinburg Standard Time", "Asia/Yekaterinburg");
            windowsToOlson.Put("Fiji Standard Time", "Pacific/Fiji");
            windowsToOlson.Put("FLE Standard Time", "Europe/Kiev");
            windowsToOlson.Put("Georgian Standard Time", "Asia/Tbilisi");
            windowsToOlson.Put("GMT Standard Time", "Europe/London");
            windowsToOlson.Put("Greenland Standard Time", "America/Godthab");
            windowsToOlson.Put("Greenwich Standard Time", "Atlantic/Reykjavik");
            windowsToOlson.Put("GTB Standard Time", "Europe/Bucharest");
            windowsToOlson.Put("Haiti Standard Time", "America/Port-au-Prince");
            windowsToOlson.Put("Hawaiian Standard Time", "Pacific/Honolulu");
            windowsToOlson.Put("India Standard Time", "Asia/Calcutta");
            windowsToOlson.Put("Iran Standard Time", "Asia/Tehran");
            windowsToOlson.Put("Israel Standard Time", "Asia/Jerusalem");
            windowsToOlson.Put("Jordan Standard Time", "Asia/Amman");
            windowsToOlson.Put("Kaliningrad Standard Time", "Europe/Kaliningrad");
            windowsToOlson.Put("Korea Standard Time", "Asia/Seoul");
            windowsToOlson.Put("Libya Standard Time", "Africa/Tripoli");
            windowsToOlson.Put("Line Islands Standard Time", "Pacific/Kiritimati");
            windowsToOlson.Put("Lord Howe Standard Time", "Australia/Lord_Howe");
            windowsToOlson.Put("Magadan Standard Time", "Asia/Magadan");
            windowsToOlson.Put("Marquesas Standard Time", "Pacific/Marquesas");
            windowsToOlson.Put("Mauritius Standard Time", "Indian/Mauritius");
            windowsToOlson.Put("Middle East Standard Time", "Asia/Beirut");
            windowsToOlson.Put("Montevideo Standard Time", "America/Montevideo");
            windowsToOlson.Put("Morocco Standard Time", "Africa/Casablanca");
            windowsToOlson.Put("Mountain Standard Time (Mexico)", "America/Chihuahua");
            windowsToOlson.Put("Mountain Standard Time", "America/Denver");
            windowsToOlson.Put("Myanmar Standard Time", "Asia/Rangoon");
            windowsToOlson.Put("N. Central Asia Standard Time", "Asia/Novosibirsk");
            windowsToOlson.Put("Namibia Standard Time", "Africa/Windhoek");
            windowsToOlson.Put("Nepal Standard Time", "Asia/Katmandu");
            windowsToOlson.Put("New Zealand Standard Time", "Pacific/Auckland");
            windowsToOlson.Put("Newfoundland Standard Time", "America/St_Johns");
            windowsToOlson.Put("Norfolk Standard Time", "Pacific/Norfolk");
            windowsToOlson.Put("North Asia East Standard Time", "Asia/Irkutsk");
            windowsToOlson.Put("North Asia Standard Time", "Asia/Krasnoyarsk");
            windowsToOlson.Put("North Korea Standard Time", "Asia/Pyongyang");
            windowsToOlson.Put("Omsk Standard Time", "Asia/Omsk");
            windowsToOlson.Put("Pacific SA Standard Time", "America/Santiago");
            windowsToOlson.Put("Pacific Standard Time (Mexico)", "America/Tijuana");
            windowsToOlson.Put("Pacific Standard Time", "America/Los_Angeles");
            windowsToOlson.Put("Pakistan Standard Time", "Asia/Karachi");
            windowsToOlson.Put("Paraguay Standard Time", "America/Asuncion");
            windowsToOlson.Put("Romance Standard Time", "Europe/Paris");
            windowsToOlson.Put("Russia Time Zone 10", "Asia/Srednekolymsk");
            windowsToOlson.Put("Russia Time Zone 11", "Asia/Kamchatka");
            windowsToOlson.Put("Russia Time Zone 3", "Europe/Samara");
            windowsToOlson.Put("Russian Standard Time", "Europe/Moscow");
            windowsToOlson.Put("SA Eastern Standard Time", "America/Cayenne");
            windowsToOlson.Put("SA Pacific Standard Time", "America/Bogota");
            windowsToOlson.Put("SA Western Standard Time", "America/La_Paz");
            windowsToOlson.Put("Saint Pierre Standard Time", "America/Miquelon");
            windowsToOlson.Put("Sakhalin Standard Time", "Asia/Sakhalin");
            windowsToOlson.Put("Samoa Standard Time", "Pacific/Apia");
            windowsToOlson.Put("SE Asia Standard Time", "Asia/Bangkok");
            windowsToOlson.Put("Singapore Standard Time", "Asia/Singapore");
            windowsToOlson.Put("South Africa Standard Time", "Africa/Johannesburg");
            windowsToOlson.Put("Sri Lanka Standard Time", "Asia/Colombo");
            windowsToOlson.Put("Syria Standard Time", "Asia/Damascus");
            windowsToOlson.Put("Taipei Standard Time", "Asia/Taipei");
            windowsToOlson.Put("Tasmania Standard Time", "Australia/Hobart");
            windowsToOlson.Put("Tocantins Standard Time", "America/Araguaina");
            windowsToOlson.Put("Tokyo Standard Time", "Asia/Tokyo");
            windowsToOlson.Put("Tomsk Standard Time", "Asia/Tomsk");
            windowsToOlson.Put("Tonga Standard Time", "Pacific/Tongatapu");
            windowsToOlson.Put("Transbaikal Standard Time", "Asia/Chita");
            windowsToOlson.Put("Turkey Standard Time", "Europe/Istanbul");
            windowsToOlson.Put("Turks And Caicos Standard Time", "America/Grand_Turk");
            windowsToOlson.Put("Ulaanbaatar Standard Time", "Asia/Ulaanbaatar");
            windowsToOlson.Put("US Eastern Standard Time", "America/Indianapolis");
            windowsToOlson.Put("US Mountain Standard Time", "America/Phoenix");
            // The fixed-offset Windows ids pair with Etc/GMT ids of the opposite sign, following
            // the IANA convention: UTC-02 goes to Etc/GMT+2 and UTC+12 goes to Etc/GMT-12.
            windowsToOlson.Put("UTC", "Etc/GMT");
            windowsToOlson.Put("UTC+12", "Etc/GMT-12");
            windowsToOlson.Put("UTC-02", "Etc/GMT+2");
            windowsToOlson.Put("UTC-08", "Etc/GMT+8");
            windowsToOlson.Put("UTC-09", "Etc/GMT+9");
            windowsToOlson.Put("UTC-11", "Etc/GMT+11");
            windowsToOlson.Put("Venezuela Standard Time", "America/Caracas");
            windowsToOlson.Put("Vladivostok Standard Time", "Asia/Vladivostok");
            windowsToOlson.Put("W. Australia Standard Time", "Australia/Perth");
            windowsToOlson.Put("W. Central Africa Standard Time", "Africa/Lagos");
            windowsToOlson.Put("W. Europe Standard Time", "Europe/Berlin");
            windowsToOlson.Put("W. Mongolia Standard Time", "Asia/Hovd");
            windowsToOlson.Put("West Asia Standard Time", "Asia/Tashkent");
            windowsToOlson.Put("West Bank Standard Time", "Asia/Hebron");
            windowsToOlson.Put("West Pacific Standard Time", "Pacific/Port_Moresby");
            windowsToOlson.Put("Yakutsk Standard Time", "Asia/Yakutsk");

            //Alternate mapping
            windowsAliases.Put("Turks and Caicos Standard Time", "Turks And Caicos Standard Time");
            // Each alias points at a name spelled as a key in windowsToOlson; for example, Cabo
            // Verde Standard Time points at Cape Verde Standard Time. The entry above differs from
            // its target only in the case of the word and.
            windowsAliases.Put("Cabo Verde Standard Time", "Cape Verde Standard Time");
            windowsAliases.Put("Coordinated Universal Time", "UTC");
            windowsAliases.Put("West Bank Gaza Standard Time", "West Bank Standard Time");
            windowsAliases.Put("Jerusalem Standard Time", "Israel Standard Time");
            windowsAliases.Put("Russia TZ 1 Standard Time", "Kaliningrad Standard Time");
            windowsAliases.Put("Russia TZ 2 Standard Time", "Russian Standard Time");
            windowsAliases.Put("Russia TZ 3 Standard Time", "Russia Time Zone 3");
            windowsAliases.Put("Russia TZ 4 Standard Time", "Ekaterinburg Standard Time");
            windowsAliases.Put("Russia TZ 6 Standard Time", "North Asia Standard Time");
            windowsAliases.Put("Russia TZ 7 Standard Time", "North Asia East Standard Time");
            windowsAliases.Put("Russia TZ 8 Standard Time", "Yakutsk Standard Time");
            windowsAliases.Put("Russia TZ 9 Standard Time", "Vladivostok Standard Time");
            windowsAliases.Put("Russia TZ 10 Standard Time", "Russia Time Zone 10");
            windowsAliases.Put("Russia TZ 11 Standard Time", "Russia Time Zone 11");
            windowsAliases.Put("Novosibirsk Standard Time", "N. Central Asia Standard Time");
            windowsAliases.Put("Malay Peninsula Standard Time", "Singapore Standard Time");
            // Offsets are strings such as +0530 for IST. NormalizeTimeZone pastes them into the
            // input in place of the abbreviation, so DateTime parsing then sees a numeric offset.
            // Meanings here are independent of olsonToWindows: BST is -0300 here but Bangladesh
            // Standard Time there.
            zoneAbbreviations.Put("ACDT", "+1030");
            zoneAbbreviations.Put("ACST", "+0930");
            zoneAbbreviations.Put("ADT", "-0300");
            zoneAbbreviations.Put("AEDT", "+1100");
            zoneAbbreviations.Put("AEST", "+1000");
            zoneAbbreviations.Put("AHDT", "-0900");
            zoneAbbreviations.Put("AHST", "-1000");
            zoneAbbreviations.Put("AST", "-0400");
            zoneAbbreviations.Put("AT", "-0200");
            zoneAbbreviations.Put("AWDT", "+0900");
            zoneAbbreviations.Put("AWST", "+0800");
            zoneAbbreviations.Put("BAT", "+0300");
            zoneAbbreviations.Put("BDST", "+0200");
            zoneAbbreviations.Put("BET", "-1100");
            zoneAbbreviations.Put("BST", "-0300");
            zoneAbbreviations.Put("BT", "+0300");
            zoneAbbreviations.Put("BZT2", "-0300");
            zoneAbbreviations.Put("CADT", "+1030");
            zoneAbbreviations.Put("CAST", "+0930");
            zoneAbbreviations.Put("CAT", "-1000");
            zoneAbbreviations.Put("CCT", "+0800");
            zoneAbbreviations.Put("CDT", "-0500");
            zoneAbbreviations.Put("CED", "+0200");
            zoneAbbreviations.Put("CET", "+0100");
            zoneAbbreviations.Put("CEST", "+0200");
            zoneAbbreviations.Put("CST", "-0600");
            zoneAbbreviations.Put("EAST", "+1000");
            zoneAbbreviations.Put("EDT", "-0400");
            zoneAbbreviations.Put("EED", "+0300");
            zoneAbbreviations.Put("EET", "+0200");
            zoneAbbreviations.Put("EEST", "+0300");
            zoneAbbreviations.Put("EST", "-0500");
            zoneAbbreviations.Put("FST", "+0200");
            zoneAbbreviations.Put("FWT", "+0100");
            zoneAbbreviations.Put("GMT", "+0000");
            zoneAbbreviations.Put("GST", "+1000");
            zoneAbbreviations.Put("HDT", "-0900");
            zoneAbbreviations.Put("HST", "-1000");
            zoneAbbreviations.Put("IDLE", "+1200");
            zoneAbbreviations.Put("IDLW", "-1200");
            zoneAbbreviations.Put("IST", "+0530");
            zoneAbbreviations.Put("IT", "+0330");
            zoneAbbreviations.Put("JST", "+0900");
            zoneAbbreviations.Put("JT", "+0700");
            zoneAbbreviations.Put("MDT", "-0600");
            zoneAbbreviations.Put("MED", "+0200");
            zoneAbbreviations.Put("MET", "+0100");
            zoneAbbreviations.Put("MEST", "+0200");
            zoneAbbreviations.Put("MEWT", "+0100");
            zoneAbbreviations.Put("MST", "-0700");
            zoneAbbreviations.Put("MT", "+0800");
            zoneAbbreviations.Put("NDT", "-0230");
            zoneAbbreviations.Put("NFT", "-0330");
            zoneAbbreviations.Put("NT", "-1100");
            zoneAbbreviations.Put("NST", "+0630");
            zoneAbbreviations.Put("NZ", "+1100");
            zoneAbbreviations.Put("NZST", "+1200");
            zoneAbbreviations.Put("NZDT", "+1300");
            zoneAbbreviations.Put("NZT", "+1200");
            zoneAbbreviations.Put("PDT", "-0700");
            zoneAbbreviations.Put("PST", "-0800");
            zoneAbbreviations.Put("ROK", "+0900");
            zoneAbbreviations.Put("SAD", "+1000");
            zoneAbbreviations.Put("SAST", "+0900");
            zoneAbbreviations.Put("SAT", "+0900");
            zoneAbbreviations.Put("SDT", "+1000");
            zoneAbbreviations.Put("SST", "+0200");
            zoneAbbreviations.Put("SWT", "+0100");
            zoneAbbreviations.Put("USZ3", "+0400");
            zoneAbbreviations.Put("USZ4", "+0500");
            zoneAbbreviations.Put("USZ5", "+0600");
            zoneAbbreviations.Put("USZ6", "+0700");
            zoneAbbreviations.Put("UT", "-0000");
            zoneAbbreviations.Put("UTC", "-0000");
            zoneAbbreviations.Put("UZ10", "+1100");
            zoneAbbreviations.Put("WAT", "-0100");
            zoneAbbreviations.Put("WET", "-0000");
            zoneAbbreviations.Put("WST", "+0800");
            zoneAbbreviations.Put("YDT", "-0800");
            zoneAbbreviations.Put("YST", "-0900");
            zoneAbbreviations.Put("ZP4", "+0400");
            zoneAbbreviations.Put("ZP5", "+0500");
            zoneAbbreviations.Put("ZP6", "+0600");
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the current date/time.
        /// </summary> 
        public DateValue()
        {
            // Takes the machine clock as local time, so Kind is Local and later ToUniversalTime
            // calls convert it with the machine's zone.
            dateTime = System.DateTime.Now;
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value of ticks.
        /// </summary>
        /// <param name="ticks">Ticks since 1/1/0001.</param> 
        public DateValue(long ticks) : this(ticks, false)
        {
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value of asFileTicks or ticks.
        /// </summary>
        /// <param name="ticks">Ticks since 1/1/0001.</param>
        /// <param name="asFileTicks">Boolean value that indicates whether the ticks 
        /// param should be parsed as FileTicks instead of normal ticks.</param> 
        public DateValue(long ticks, bool asFileTicks)
        {
            // The ticks are a Windows file time. FromFileTimeUtc reads them as UTC and ToLocalTime
            // converts the result to the machine's zone, leaving Kind Local. FromFileTimeUtc
            // throws ArgumentOutOfRangeException for negative or too large values.
            if (asFileTicks)
            {
                dateTime = System.DateTime.FromFileTimeUtc(ticks).ToLocalTime();
            }
            else
            {
                // Plain ticks become an Unspecified-kind DateTime, and ticks outside the DateTime
                // range throw ArgumentOutOfRangeException. Later, ToUniversalTime treats such a
                // value as local and ToLocalTime treats it as UTC.
                dateTime = new System.DateTime(ticks);
            }
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value of ticks.
        /// </summary>
        /// <param name="ticks">Ticks since 1/1/0001.</param>
        /// <param name="asFileTicks">Boolean value that indicates whether the ticks param should be parsed as FileTicks instead of normal ticks.</param>
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param> 
        public DateValue(long ticks, bool asFileTicks, bool forceLocal) : this(ticks, asFileTicks)
        {
            // SpecifyKind only relabels Kind and keeps the clock reading set by the chained
            // constructor. The label decides later conversions: ToLocalTime shifts Utc values and
            // ToUniversalTime shifts Local values.
            if (forceLocal)
            {
                dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Local);
            }
            else
            {
                dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value of myDate.
        /// </summary>
        /// <param name="myDate">System.DateTime to initialize DateValue to.</param> 
        public DateValue(System.DateTime myDate)
        {
            // Keeps myDate as given, Kind included, so a Utc DateTime stays Utc.
            dateTime = myDate;
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value specified by year, month, and day.
        /// </summary>
        /// <param name="year">Year to initialize DateValue to.</param>
        /// <param name="month">Month to initialize DateValue to.</param>
        /// <param name="day">Day to initialize DateValue to.</param> 
        public DateValue(int year, int month, int day)
        {
            // Builds midnight of the given day with Kind Unspecified. An invalid combination, such
            // as month 13 or day 30 of month 2, throws ArgumentOutOfRangeException from DateTime.
            // GetIsoWeek uses this constructor for the last day of the previous year.
            dateTime = new System.DateTime(year, month, day);
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value specified by year, month, and day.
        /// </summary>
        /// <param name="year">Year to initialize DateValue to.</param>
        /// <param name="month">Month to initialize DateValue to.</param>
        /// <param name="day">Day to initialize DateValue to.</param>
        /// <param name="hour">Hour to initialize DateValue to.</param>
        /// <param name="minute">Minute to initialize DateValue to.</param>
        /// <param name="second">Second to initialize DateValue to.</param>
        public DateValue(int year, int month, int day, int hour, int minute, int second)
        {
            // Same validation as the date-only constructor, with hour limited to 0 to 23 and
            // minute and second to 0 to 59. Kind is Unspecified.
            dateTime = new System.DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Creates a new instance of DateValue set to the value specified by year, month, and day.
        /// </summary>
        /// <param name="year">Year to initialize DateValue to.</param>
        /// <param name="month">Month to initialize DateValue to.</param>
        /// <param name="day">Day to initialize DateValue to.</param>
        /// <param name="hour">Hour to initialize DateValue to.</param>
        /// <param name="minute">Minute to initialize DateValue to.</param>
        /// <param name="second">Second to initialize DateValue to.</param>
        /// <param name="millisecond">Millisecond to initialize DateValue to.</param>
        public DateValue(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            // Millisecond must be 0 to 999. FromUnixMilliseconds starts from this constructor with
            // the epoch fields and then relabels the result as Utc.
            dateTime = new System.DateTime(year, month, day, hour, minute, second, millisecond);
        }

        /// <summary>
        /// Returns the DateValue shared by the current thread, created on first use.
        /// </summary>
        /// <returns>The current thread's shared DateValue.</returns>
        public static DateValue GetCurrent()
        {
            // Lazy creation per thread: the field is [ThreadStatic], so this check sees only the
            // calling thread's slot. The instance's date is the moment of creation; the parse
            // methods return new objects and use this one only as a receiver.
            if (DateValue.current == null)
            {
                DateValue.current = new DateValue();
            }

            return DateValue.current;
        }

        private static SynchronizedHashtable GetThreadCache()
        {
            // Same lazy per-thread pattern as GetCurrent. CacheFormat and ParseWithFallbacks both
            // go through here, so the cache they share is the calling thread's own.
            if (DateValue.ThreadCache == null)
            {
                DateValue.ThreadCache = new SynchronizedHashtable();
            }

            return DateValue.ThreadCache;
        }

        /// <summary>
        /// Parse a string and attempt to create a new DateValue.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue Parse(string value)
        {
            // Parse passes forceLocal false to ParseAssumeUtc. That method adds the invariant
            // culture in ParseWithCulture, which runs ParseWithFallbacks on the thread's shared
            // instance.
            return DateValue.ParseAssumeUtc(value, false);
        }

        /// <summary>
        /// Parse a string and attempt to create a new DateValue.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseAssumeUtc(string value, bool forceLocal)
        {
            // Parsing under the invariant culture makes month names and numeric date order follow
            // invariant rules (month before day) on every machine.
            return DateValue.ParseWithCulture(value, forceLocal, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a string and attempts to create a new DateValue.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        /// <param name="culture">The culture to be used when parsing.</param> 
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseWithCulture(string value, bool forceLocal, System.Globalization.CultureInfo culture)
        {
            // ParseWithFallbacks is an instance method but reads no instance state. The per-thread
            // instance only spares a new receiver on each call.
            return DateValue.GetCurrent().ParseWithFallbacks(value, forceLocal, culture);
        }

        /// <summary>
        /// Create a new DateValue from a string using the specified format.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forma">Format to use when parsing the string value.</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseFormat(string value, string forma)
        {
            // Starts the format chain with forceLocal false. The overloads below add adjust true,
            // throwEx true, the invariant culture and onlyFormat false before ParseFormatList does
            // the work.
            return DateValue.ParseFormatOptions(value, forma, false);
        }

        /// <summary>
        /// Parse a string using the specified format and culture, then create a new DateValue from it.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forma">Format to use when parsing string value.</param>
        /// <param name="forceLocal">Should the date/time returned be adjusted to local time or left as UTC.</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseFormatOptions(string value, string forma, bool forceLocal)
        {
            // Fixes the invariant culture and adjust true, and passes forceLocal through
            // unchanged.
            return DateValue.ParseFormatCulture(value, forma, forceLocal, true, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a string using the specified format and culture, then create a new DateValue from it.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forma">Format to use when parsing string value.</param>
        /// <param name="forceLocal">Should the date/time returned be adjusted to local time or left as UTC.</param>
        /// <param name="adjust">Should the defined formats try adjusting the string to improve the chances of a match?</param>
        /// <param name="culture">The culture to be used when parsing.</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseFormatCulture(string value, string forma, bool forceLocal, bool adjust, System.Globalization.CultureInfo culture)
        {
            // Adds throwEx true and passes every other argument through.
            return DateValue.ParseFormatStyles(value, forma, forceLocal, adjust, true, culture);
        }

        /// <summary>
        /// Parses a string using the specified format and culture, then create a new DateValue from it.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forma">Format to use when parsing string value.</param>
        /// <param name="forceLocal">Should the date/time returned be adjusted to local time or left as UTC.</param>
        /// <param name="adjust">Should the defined formats try adjusting the string to improve the chances of a match?</param>
        /// <param name="throwEx">Should an exception be thrown if there is a problem.</param>
        /// <param name="culture">The culture to be used when parsing.</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseFormatStyles(string value, string forma, bool forceLocal, bool adjust, bool throwEx, System.Globalization.CultureInfo culture)
        {
            // Adds onlyFormat false, which ParseFormatList passes as !onlyFormat to the timestamp
            // converters. Numeric timestamps parsed through this chain therefore come back in
            // local time.
            return DateValue.ParseFormatList(value, forma, forceLocal, adjust, throwEx, culture, false);
        }

        /// <summary>
        /// Parses a string using the specified format and culture, then create a new DateValue from it.
        /// </summary>
        /// <param name="value">String value to derive date from.</param>
        /// <param name="forma">Format to use when parsing string value.</param>
        /// <param name="forceLocal">Should the date/time returned be adjusted to local time or left as UTC.</param>
        /// <param name="adjust">Should the defined formats try adjusting the string to improve the chances of a match?</param>
        /// <param name="throwEx">Should an exception be thrown if there is a problem.</param>
        /// <param name="culture">The culture to be used when parsing.</param>
        /// <param name="onlyFormat">Should failure attempts at parsing with the specified format result in an exception?</param>
        /// <returns>New DateValue pointing to the date derived from text.</returns>
        public static DateValue ParseFormatList(string value, string forma, bool forceLocal, bool adjust, bool throwEx, System.Globalization.CultureInfo culture, bool onlyFormat)
        {
            // The cache key is the length of the text as received, taken before NormalizeTimeZone
            // may change it. This matches the unnormalized length that ParseWithFallbacks and
            // ParseExact use. A null value throws NullReferenceException here.
            int num = value.Length;
            // The untouched text is kept so the final fallback receives the text as the caller
            // gave it, not the normalized form.
            string a = value;
            // Normalization swaps recognised zone abbreviations for numeric offsets so formats
            // with z specifiers can match; for example, 10:00 EST becomes 10:00 -05:00.
            value = DateValue.NormalizeTimeZone(value);
            DateValue ii220 = null;
            LocalizedException badDateParse = null;
            // When StringUtil2.ge accepts forma, no format is tried. ii220 stays null and the
            // method ends in the general fallback below.
            if (!StringUtil2.ge(forma))
            {
                // The entries come from StringUtil2.ou applied to forma with ';'. Each entry is
                // either a keyword (UNIX, UNIXMILIS, TICKS, FILETICKS, ODATA) or a .NET custom
                // format, and they are tried in order until one produces a value.
                string[] conversionFormats = StringUtil2.ou(forma, true, ';');

                for (int i = 0; i < conversionFormats.Length; i++)
                {
                    try
                    {
                        String conversionFormat = conversionFormats[i];
                        // Numeric keywords need a number, optionally with a leading sign, inside
                        // the range tested for that keyword. A number outside the range leaves
                        // ii220 null and the loop moves to the next entry.
                        if (conversionFormat.Equals("UNIX") || conversionFormat.Equals("UNIXMILIS") || conversionFormat.Equals("TICKS") || conversionFormat.Equals("FILETICKS"))
                        {
                            // When the StringUtil2.Ql check fails and the text starts with '-' or
                            // '+', the check is repeated on StringHelper.Y(value, 1), giving input
                            // such as -86400 a second chance.
                            bool isNumeric = StringUtil2.Ql(value, true);
                            if (!isNumeric && value.Length > 1)
                            {
                                if (value[0] == '-' || value[0] == '+')
                                {
                                    isNumeric = StringUtil2.Ql(StringHelper.Y(value, 1), true);
                                }
                            }
                            // A non-numeric value records a failure and skips to the next entry.
                            // badDateParse is not reset afterwards, so once it is set the method
                            // finishes through ParseWithCulture.
                            if (!isNumeric)
                            {
                                badDateParse = new LocalizedException("Error parsing Date value [" + value + "].");
                                continue;
                            }
                            // 0.5 is passed to StringUtil2.n as its second argument, and a result
                            // still equal to 0.5 counts as no number, so no conversion is tried.
                            // The casts to long below drop any fraction.
                            double second = StringUtil2.n(value, 0.5, System.Globalization.CultureInfo.InvariantCulture);
                            if (second != 0.5)
                            {
                                // Each keyword accepts its own range: UNIX below 10,000,000,000,
                                // UNIXMILIS below 10,000,000,000,000, TICKS above
                                // 500,000,000,000,000,000, and FILETICKS strictly between
                                // 50,000,000,000,000,000 and 200,000,000,000,000,000. For example,
                                // 1700000000 under UNIX passes and is read as seconds since the
                                // epoch, while the same digits under TICKS fail and the loop
                                // continues. The converters receive !onlyFormat as forceLocal.
                                if ("UNIX".Equals(conversionFormat) && (long)second < 10000000000L)
                                {
                                    ii220 = DateValue.FromUnixSeconds((long)second, !onlyFormat);
                                }
                                else if ("UNIXMILIS".Equals(conversionFormat) && (long)second < 10000000000000L)
                                {
                                    ii220 = DateValue.FromUnixMilliseconds((long)second, !onlyFormat);
                                }
                                else if ("TICKS".Equals(conversionFormat) && (long)second > 500000000000000000L)
                                {
                                    ii220 = DateValue.FromTicks((long)second, !onlyFormat);
                                }
                                else if ("FILETICKS".Equals(conversionFormat) && (long)second > 50000000000000000L && (long)second < 200000000000000000L)
                                {
                                    // FILETICKS goes through the file-time constructor, which
                                    // yields local time with Kind Local whatever onlyFormat says.
                                    ii220 = new DateValue((long)second, true);
                                }

                                // Only a converted value returns here. When the range test
                                // rejected the number, ii220 is still null and the loop goes on.
                                if (ii220 != null)
                                {
                                    return ii220;
                                }
                            }
                        }
                        else if (conversionFormat.Equals("ODATA"))
                        {
                            // ODATA applies only to text containing Date( and returns at once
                            // through FromODataDate with forceLocal false. Other text falls
                            // through to the next entry without recording a failure.
                            if (!StringUtil2.ge(value) && value.IndexOf("Date(") > -1)
                            {
                                return DateValue.FromODataDate(value, false);
                            }
                        }
                        else
                        {
                            // AssumeUniversal reads text without an offset as UTC. Because
                            // AdjustToUniversal is not set, the result is converted to the
                            // machine's local time with Kind Local.
                            if (forceLocal)
                            {
                                ii220 = new DateValue(System.DateTime.ParseExact(value, conversionFormat, culture, System.Globalization.DateTimeStyles.AssumeUniversal));
                            }
                            else
                            {
                                // Without styles, text with an explicit offset is converted to
                                // local time with Kind Local, and text without one comes back
                                // Unspecified. A mismatch throws FormatException, which the catch
                                // below records.
                                ii220 = new DateValue(System.DateTime.ParseExact(value, conversionFormat, culture));
                            }

                            if (ii220 != null)
                            {
                                // The working format is remembered under the original length, and
                                // break ends the loop. The value is returned below unless an
                                // earlier entry already recorded a failure.
                                DateValue.CacheFormat(num, conversionFormat);
                                break;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any exception, including FormatException from ParseExact and range
                        // errors from the converters, is recorded, and the loop tries the next
                        // entry.
                        badDateParse = new LocalizedException("Error parsing Date value [" + value + "].");
                    }
                }
            }

            // No result, or any recorded failure, sends the original text through
            // ParseWithCulture, so text that fits none of the listed formats can still be accepted
            // by the general cascade. That call throws LocalizedException when nothing parses.
            if (ii220 == null || badDateParse != null)
            {
                return DateValue.ParseWithCulture(a, forceLocal, culture);
            }

            return ii220;
        }

        /// <summary>
        /// Attempts to parse a string value to build a DateValue object.
        /// </summary>
        /// <param name="value">String containing the date to parse.</param>
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        /// <param name="culture">The culture passed to the DateTime.Parse method.</param>
        /// <returns>DateValue set to the date and time specified by value.</returns>
        public DateValue ParseWithFallbacks(string value, bool forceLocal, System.Globalization.CultureInfo culture)
        {
            // Rejects input that StringUtil2.ge flags, with a message about null or empty. Every
            // other failure path ends in the exception at the bottom.
            if (StringUtil2.ge(value))
            {
                throw new LocalizedException("The date value is null or empty");
            }
            // dtstr keeps the caller's text for the cached and fallback formats. Those go through
            // ParseExact, which runs NormalizeTimeZone itself and records the same unnormalized
            // length that serves as the key here.
            string dtstr = value;

            int num = dtstr.Length;

            value = DateValue.NormalizeTimeZone(value);
            DateValue ii220 = null;

            try
            {
                // Step 1 is a general DateTime.Parse on the normalized text. With forceLocal,
                // AssumeUniversal reads offset-less text as UTC and returns local time; otherwise
                // such text comes back Unspecified. Any exception moves on to the next step.
                if (forceLocal)
                {
                    ii220 = new DateValue(System.DateTime.Parse(value, culture, System.Globalization.DateTimeStyles.AssumeUniversal));
                }
                else
                {
                    ii220 = new DateValue(System.DateTime.Parse(value, culture));
                }

                return ii220;
            }
            catch (System.Exception foratEx)
            {
                // continue
            }

            // Step 2 tries exact formats that already worked on this thread for text of the same
            // length, in first-cached order. For example, after a 19-character value parsed with
            // yyyy-MM-dd HH:mm:ss, other 19-character values try that format before the numeric
            // and fallback steps.
            SynchronizedHashtable formats = DateValue.GetThreadCache();

            if (formats.ContainsKey(num))
            {
                TypedList<string> arv = (TypedList<string>)formats.GetValue(num);

                if (arv != null)
                {
                    for (int i = 0; i < arv.GetCount(); i++)
                    {
                        String format = arv.ItemAt(i);
                        try
                        {
                            // A success returns at once. ParseExact also calls CacheFormat, which
                            // finds the format already listed and adds nothing. A failure throws
                            // and is skipped.
                            return this.ParseExact(dtstr, format, forceLocal, false, culture);
                        }
                        catch (System.Exception ex)
                        {
                            continue;
                        }
                    }
                }
            }


            try
            {
                // Step 3 applies when StringUtil2.gw accepts the text. The number StringUtil2.cG
                // reads from it, with -1 as the second argument, is taken as a Windows file time
                // if it is positive. Zero, negative values and exceptions such as out-of-range
                // file times fall through.
                if (StringUtil2.gw(value))
                {
                    long date = StringUtil2.cG(value, -1L);
                    if (date > 0)
                    {
                        return new DateValue(date, true);
                    }
                }
            }
            catch (System.Exception e)
            {
                // continue
            }


            try
            {
                // Step 4 cuts away a parenthetical suffix, such as a zone name in brackets after
                // the offset, and tries the general parse again under the same forceLocal rule.
                string value2 = DateValue.StripParenthetical(value);
                if (forceLocal)
                {
                    ii220 = new DateValue(System.DateTime.Parse(value2, culture, System.Globalization.DateTimeStyles.AssumeUniversal));
                }
                else
                {
                    ii220 = new DateValue(System.DateTime.Parse(value2, culture));
                }

                return ii220;
            }
            catch (System.Exception e)
            {
                // continue
            }


            // Step 5 tries each entry of FallbackFormats in order against the caller's original
            // text with the invariant culture, ignoring the culture argument. The first match
            // returns and is cached for this length.
            for (int i = 0; i < DateValue.FallbackFormats.Length; i++)
            {
                try
                {
                    return this.ParseExactNoCulture(dtstr, DateValue.FallbackFormats[i], forceLocal, false);
                }
                catch (System.Exception e)
                {
                    continue;
                }
            }

            // ii220 is still null here because each earlier assignment is followed by a return.
            // Reaching this point therefore always throws, with the original text in the message.
            if (ii220 == null)
            {
                throw new LocalizedException("Error parsing Date value [" + dtstr + "].");
            }

            return ii220;
        }

        /// <summary>
        /// Attempts to parse a string value to build a DateValue object.
        /// </summary>
        /// <param name="value">String containing the date to parse.</param>
        /// <param name="format">String containing the format to use when parsing.</param> 
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        /// <param name="adjust">Boolean value that indicates whether an attempt should be made to adjust value in order to match the format specified.</param>
        /// <returns>DateValue set to the date and time specified by value.</returns>
        public DateValue ParseExactNoCulture(string value, string format, bool forceLocal, bool adjust)
        {
            // Fixes the invariant culture for the exact parse. This is the path every
            // FallbackFormats attempt takes.
            return this.ParseExact(value, format, forceLocal, adjust, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Attempts to parse a string value to build a DateValue object.
        /// </summary>
        /// <param name="value">String containing the date to parse.</param>
        /// <param name="format">String containing the format to use when parsing.</param> 
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        /// <param name="adjust">Boolean value that indicates whether an attempt should be made to adjust value in order to match the format specified.</param>
        /// <param name="culture">The culture passed to the DateTime.ParseExact method.</param>
        /// <returns>DateValue set to the date and time specified by value.</returns>
        public DateValue ParseExact(string value, string format, bool forceLocal, bool adjust, System.Globalization.CultureInfo culture)
        {
            DateValue ii220 = null;
            // The cache key is the length before normalization, the same key ParseWithFallbacks
            // looks up.
            int num = value.Length;
            value = DateValue.NormalizeTimeZone(value);
            // With forceLocal, the invariant culture replaces the culture argument, and
            // AssumeUniversal reads offset-less text as UTC and returns local time. Otherwise the
            // given culture applies and offset-less text stays Unspecified. A mismatch throws
            // FormatException out of this method, which is how the callers' loops detect a miss.
            if (forceLocal)
            {
                ii220 = new DateValue(System.DateTime.ParseExact(value, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal));
            }
            else
            {
                ii220 = new DateValue(System.DateTime.ParseExact(value, format, culture));
            }
            // Reached only after a successful parse, so the cache holds formats that have matched
            // at least once on this thread.
            DateValue.CacheFormat(num, format);
            return ii220;
        }

        /// <summary>
        /// Creates the list on the first success for a length and appends later distinct formats.
        /// List order is therefore first-success order, which is the order ParseWithFallbacks
        /// retries them. The Contains check keeps a format from being added twice.
        /// </summary>
        private static void CacheFormat(int num, string format)
        {
            SynchronizedHashtable formats = DateValue.GetThreadCache();

            if (!formats.ContainsKey(num))
            {
                TypedList<string> arv = new TypedList<string>();
                arv.Add(format);
                formats.Put(num, arv);
            }
            else
            {
                TypedList<string> arv = (TypedList<string>)formats.GetValue(num);
                if (!arv.Contains(format))
                {
                    arv.Add(format);
                }
            }
        }

        /// <summary>
        /// Used by step 4 of ParseWithFallbacks. When the text contains '(', StringHelper.e is
        /// called with 0 and the index of the first '('. If that result ends in a space, it is
        /// called again with the end one position earlier. Text without '(' is returned unchanged.
        /// </summary>
        private static string StripParenthetical(string value)
        {
            string value2 = value;
            if (value.IndexOf('(') > -1)
            {
                value2 = StringHelper.e(value, 0, value.IndexOf("("));
                if (value2.EndsWith(" "))
                {
                    value2 = StringHelper.e(value2, 0, value2.Length - 1);
                }
            }
            return value2;
        }

        /// <summary>
        /// Attempts to parse a string value to build a DateValue object.
        /// </summary>
        /// <param name="val">String containing the date to parse.</param>
        /// <param name="forma">String array containing formats to use when parsing.</param> 
        /// <param name="forceLocal">Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        /// <param name="adjust">Boolean value that indicates whether an attempt should be made to adjust value in order to match the format specified.</param>
        /// <param name="onlyFormat">Should failure attempts at parsing with the specified format result in an exception?</param>
        /// <param name="culture">The culture to be used when parsing.</param>
        /// <param name="throwEx">Should an exception be thrown if there is a problem.</param>
        /// <param name="useTryParseExact">Whether numeric values are range-checked before being read as timestamps.</param>
        /// <returns>DateValue set to the date and time specified by value.</returns>
        public DateValue ParseAnyFormat(string val, string[] forma, bool forceLocal, bool adjust, bool throwEx, System.Globalization.CultureInfo culture, bool onlyFormat, bool useTryParseExact)
        {
            // Works like ParseFormatList but takes the formats as an array, adds the UNIX_17
            // keyword, and uses TryParseExact, so a non-matching custom format does not count as a
            // failure. num is the pre-normalization length used as the cache key. A null val
            // throws NullReferenceException here.
            int num = val.Length;
            string val2 = val;
            val = DateValue.NormalizeTimeZone(val);
            DateValue date = null;
            LocalizedException ex = null;

            // A null array skips the loop; date stays null and the method falls back to
            // ParseWithFallbacks on the original text.
            if (forma != null)
            {
                for (int i = 0; i < forma.Length; i++)
                {
                    try
                    {
                        string conversionFormat = forma[i];
                        if (conversionFormat.Equals("UNIX") ||
                            conversionFormat.Equals("UNIXMILIS") ||
                            conversionFormat.Equals("UNIX_17") ||
                            conversionFormat.Equals("TICKS") ||
                            conversionFormat.Equals("FILETICKS"))
                        {
                            // Same sign handling as ParseFormatList: a leading '-' or '+' triggers
                            // a second StringUtil2.Ql check on StringHelper.Y(val, 1).
                            bool isNumeric = StringUtil2.Ql(val, true);
                            if (!isNumeric && val.Length > 1)
                            {
                                if (val.IndexOf('-') == 0 || val.IndexOf('+') == 0)
                                {
                                    isNumeric = StringUtil2.Ql(StringHelper.Y(val, 1), true);
                                }
                            }
                            // A non-numeric value records a failure. ex is not reset later, so the
                            // method then ends in ParseWithFallbacks.
                            if (!isNumeric)
                            {
                                ex = new LocalizedException("Error parsing Date value [" + val + "].");
                                continue;
                            }

                            // A result still equal to the 0.5 passed in counts as no number.
                            // Unlike the non-numeric case, this skips to the next entry without
                            // recording a failure.
                            double second = StringUtil2.n(val, 0.5, System.Globalization.CultureInfo.InvariantCulture);
                            if (second == 0.5)
                            {
                                continue;
                            }

                            // useTryParseExact decides whether the range checks apply. When it is
                            // false, a UNIX entry treats 1700000000000 as seconds; that lands far
                            // beyond year 9999, so AddMilliseconds throws and the catch records a
                            // failure. When it is true, each keyword takes only numbers in its own
                            // range.
                            if ("UNIX".Equals(conversionFormat) && (!useTryParseExact || (long)second < 10000000000L))
                            {
                                date = DateValue.FromUnixSeconds((long)second, !onlyFormat);
                            }
                            else if ("UNIXMILIS".Equals(conversionFormat) && (!useTryParseExact || (long)second < 10000000000000L))
                            {
                                date = DateValue.FromUnixMilliseconds((long)second, !onlyFormat);
                            }
                            else if ("UNIX_17".Equals(conversionFormat) && (!useTryParseExact || (long)second < 100000000000000000L))
                            {
                                // UNIX_17 numbers are divided by 10000 before being read as
                                // milliseconds since the epoch, so 17000000000000000 becomes
                                // 1,700,000,000,000 ms. The integer division drops the last four
                                // digits.
                                date = DateValue.FromUnixMilliseconds((long)second / 10000, !onlyFormat);
                            }
                            else if ("TICKS".Equals(conversionFormat) && (!useTryParseExact || (long)second > 500000000000000000L))
                            {
                                // TICKS values are taken as UTC ticks and converted to local time
                                // when onlyFormat is false.
                                date = DateValue.FromTicks((long)second, !onlyFormat);
                            }
                            else if ("FILETICKS".Equals(conversionFormat) && (!useTryParseExact || ((long)second > 50000000000000000L && (long)second < 200000000000000000L)))
                            {
                                // FILETICKS uses the file-time constructor, so the result is local
                                // time with Kind Local regardless of onlyFormat.
                                date = new DateValue((long)second, true);
                            }
                            // When the keyword branches did not match or the range test failed,
                            // date is still null, and the next entry is tried without recording a
                            // failure.
                            if (date == null)
                            {
                                continue;
                            }
                            return date;
                        }
                        else if ("ODATA".Equals(conversionFormat))
                        {
                            // ODATA is skipped for text without Date( or text that StringUtil2.ge
                            // flags; otherwise FromODataDate returns at once with forceLocal
                            // false.
                            if (StringUtil2.ge(val) || val.IndexOf("Date(") <= -1)
                            {
                                continue;
                            }
                            return DateValue.FromODataDate(val, false);
                        }
                        else
                        {
                            System.DateTime conversionDateObject;

                            // TryParseExact reports a mismatch through its return value, so a
                            // custom format that does not fit moves on silently. With forceLocal,
                            // AssumeUniversal reads offset-less text as UTC and returns local
                            // time. Otherwise AssumeLocal reads offset-less text as local time
                            // with Kind Local.
                            if (!System.DateTime.TryParseExact(val, conversionFormat, culture, forceLocal ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal, out conversionDateObject))
                            {
                                continue;
                            }

                            date = new DateValue(conversionDateObject);

                            // date was just constructed, so this branch always runs: the format is
                            // cached under the original length and the loop stops.
                            if (date != null)
                            {
                                DateValue.CacheFormat(num, conversionFormat);
                                break;
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Exceptions, for example from timestamp conversions outside the DateTime
                        // range, are recorded, and the loop continues with the next entry.
                        ex = new LocalizedException("Error parsing the Date value [" + val + "].");
                    }
                }
            }

            // No result, or any recorded failure, hands the caller's original text to
            // ParseWithFallbacks with the same culture. Successful keyword conversions have
            // already returned above.
            if (date == null || ex != null)
            {
                return this.ParseWithFallbacks(val2, forceLocal, culture);
            }

            return date;
        }

        /// <summary>
        /// Gets a date representing the current date and time.
        /// </summary>
        public static DateValue Now()
        {
            // Local-kind value of the machine's current time, printed by ToString with the local
            // offset.
            return new DateValue();
        }

        /// <summary>
        /// Gets a date representing the current date and time in UTC.
        /// </summary>
        public static DateValue UtcNow()
        {
            // Reads the local clock and converts it with ToUniversalTime, giving Kind Utc.
            return new DateValue().ToUtc();
        }

        /// <summary>
        /// Checks if the specified year is a leap year.
        /// </summary>
        /// <param name="year">The year to check for being a leap year.</param>
        /// <returns>Boolean value indicating whether the year is a leap year.</returns>
        public static bool IsLeapYear(int year)
        {
            // The range check raises LocalizedException for years outside 1 to 9999, instead of
            // the ArgumentOutOfRangeException that DateTime.IsLeapYear would raise.
            // FormatWithTimeZone calls this for the year it is adjusting.
            if (year < 1 || year > 9999)
            {
                throw new LocalizedException("The year is out of range. (0 < year < 9999)");
            }
            return System.DateTime.IsLeapYear(year);
        }

        /// <summary>
        /// Adds the specified number of days to DateValue.
        /// </summary>
        public void AddDays(int days)
        {
            // The Add methods replace dateTime because DateTime is immutable, and they change this
            // instance rather than returning a new one. A result outside the DateTime range throws
            // ArgumentOutOfRangeException, and the assignment never happens, so the old value
            // stays.
            dateTime = dateTime.AddDays(days);
        }

        /// <summary>
        /// Adds the specified number of hours to DateValue.
        /// </summary>
        public void AddHours(int hours)
        {
            dateTime = dateTime.AddHours(hours);
        }

        /// <summary>
        /// Adds the specified number of milliseconds to DateValue.
        /// </summary>
        public void AddMilliseconds(int milliseconds)
        {
            dateTime = dateTime.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Adds the specified number of milliseconds to DateValue.
        /// </summary>
        public void AddMilliseconds(long milliseconds)
        {
            // FromUnixMilliseconds calls this overload with the full millisecond count since the
            // epoch.
            dateTime = dateTime.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Adds the specified number of minutes to DateValue.
        /// </summary>
        public void AddMinutes(int minutes)
        {
            dateTime = dateTime.AddMinutes(minutes);
        }

        /// <summary>
        /// Adds the specified number of months to DateValue.
        /// </summary>
        public void AddMonths(int months)
        {
            // AddMonths clamps the day to the target month's length, so day 31 of month 1 plus one
            // month gives the last day of month 2 (28 or 29).
            dateTime = dateTime.AddMonths(months);
        }

        /// <summary>
        /// Adds the specified number of seconds to DateValue.
        /// </summary>
        public void AddSeconds(int seconds)
        {
            dateTime = dateTime.AddSeconds(seconds);
        }

        /// <summary>
        /// Adds the specified number of seconds to DateValue.
        /// </summary>
        public void AddSeconds(long seconds)
        {
            dateTime = dateTime.AddSeconds(seconds);
        }

        /// <summary>
        /// Adds the specified number of years to DateValue.
        /// </summary>
        public void AddYears(int years)
        {
            // AddYears clamps in the same way: day 29 of month 2 plus one year gives day 28 of
            // month 2 in a non-leap year.
            dateTime = dateTime.AddYears(years);
        }

        /// <summary>
        /// Compares the passed DateValue to the current instance. 
        /// </summary>
        public int CompareTo(DateValue ii220)
        {
            // Compares raw ticks. DateTime.CompareTo ignores Kind, so a Utc value and a Local
            // value with the same clock reading compare equal. A null argument throws
            // NullReferenceException.
            return dateTime.CompareTo(ii220.dateTime);
        }

        /// <summary>
        /// Checks whether the current instance is equal to the passed DateValue.
        /// </summary>
        public bool IsEqualTo(DateValue ii220)
        {
            // DateTime.Equals also compares ticks only, so Kind does not affect equality.
            return dateTime.Equals(ii220.dateTime);
        }

        /// <summary>
        /// Compares the DateValue to the passed object. 
        /// </summary>
        public override bool Equals(object value)
        {
            // Any object that is not a DateValue, including null, is unequal; DateValue arguments
            // go through IsEqualTo.
            if (value is DateValue)
            {
                return this.IsEqualTo((DateValue)value);
            }
            return false;
        }

        /// <summary>
        /// Subtracts the specified date interval from the current instance.
        /// </summary>
        /// <param name="ii220">The date to subtract.</param>
        /// <param name="intervalType">The interval used to subtract the date.</param>
        public long DifferenceIn(DateValue ii220, int intervalType)
        {
            // ts is this date minus the argument, computed from raw ticks without regard to Kind,
            // so a positive span means this date is later. The year, quarter and month cases
            // ignore ts.
            TimeSpan ts = dateTime.Subtract(ii220.dateTime);
            switch (intervalType)
            {
                case IntervalYear:
                    // Compares calendar year numbers only, so the last day of one year and the
                    // first day of the next differ by 1 although they are one day apart.
                    return this.GetYear() - ii220.GetYear();
                case IntervalQuarter:
                    // Counts quarters across years: a month-1 date against a month-11 date of the
                    // previous year gives (1 - 4) + 1 * 4 = 1.
                    return (this.GetQuarter() - ii220.GetQuarter()) + (this.GetYear() - ii220.GetYear()) * 4;
                case IntervalMonth:
                    // Counts months across years: month 1 against month 12 of the previous year
                    // gives (1 - 12) + 1 * 12 = 1, whatever the days are.
                    return (this.GetMonth() - ii220.GetMonth()) + (this.GetYear() - ii220.GetYear()) * 12;
                case IntervalWeek:
                    // Counts whole weeks from the truncated day count, plus one when a
                    // Sunday-based week boundary is crossed. With this date a Monday two days
                    // after a Saturday, TotalDays is 2 and Monday (1) is less than Saturday (6),
                    // giving 2 / 7 + 1 = 1. The negative branch mirrors this and subtracts one.
                    if (ts.TotalDays > 0 && this.GetDayOfWeek() < ii220.GetDayOfWeek())
                    {
                        return (long)ts.TotalDays / 7 + 1;
                    }
                    else if (ts.TotalDays < 0 && this.GetDayOfWeek() > ii220.GetDayOfWeek())
                    {
                        return (long)ts.TotalDays / 7 - 1;
                    }
                    else
                    {
                        return (long)ts.TotalDays / 7;
                    }
                case IntervalDay:
                    // The cast truncates toward zero, so 36 hours give 1 day and -36 hours give
                    // -1. The hour, minute, second and millisecond cases below truncate the same
                    // way.
                    return (long)ts.TotalDays;
                case IntervalHour:
                    return (long)ts.TotalHours;
                case IntervalMinute:
                    return (long)ts.TotalMinutes;
                case IntervalSecond:
                    return (long)ts.TotalSeconds;
                case IntervalMillisecond:
                    return (long)ts.TotalMilliseconds;
            }

            // Reached for any code other than the nine interval constants.
            throw new LocalizedException("An unsupported interval type was specified.");
        }

        /// <summary>
        /// Converts the date to a string with the specified format, returning the result.
        /// </summary>
        /// <param name="format">Format to use when formatting the string.</param>
        public virtual string Format(string format)
        {
            // Format passes forceUtc false to FormatInvariant, which adds the invariant culture.
            // FormatInCulture then calls FormatWithTimeZone with no zone.
            return this.FormatInvariant(format, false);
        }

        /// <summary>
        /// Converts the date to a string with the specified format and culture, returning the result.
        /// </summary>
        /// <param name="format">Format to use when formatting the string.</param> 
        /// <param name="forceUtc">Indicates whether to force the date to UTC before formatting return.</param>
        /// <param name="culture">The culture to be used when formatting.</param> 
        public string FormatInCulture(string format, bool forceUtc, System.Globalization.CultureInfo culture)
        {
            // A null timezone sends FormatWithTimeZone to its final branch unless an earlier
            // branch matches first.
            return this.FormatWithTimeZone(format, forceUtc, culture, null);
        }

        /// <summary>
        /// Converts the date to a string with the specified format and culture, returning the result (supports timezone).
        /// </summary>
        /// <param name="format">Format to use when formatting the string.</param> 
        /// <param name="forceUtc">Indicates whether to force the date to UTC before formatting return.</param>
        /// <param name="culture">The culture to be used when formatting.</param>
        /// <param name="timezone">The timezone to specify when formatting.</param>
        public string FormatWithTimeZone(string format, bool forceUtc, System.Globalization.CultureInfo culture, string timezone)
        {
            // When StringUtil2.ge accepts format, forceUtc chooses a default pattern before any
            // branch below runs.
            if (StringUtil2.ge(format))
            {
                if (forceUtc)
                {
                    format = defaultUtcFormat;
                }
                else
                {
                    format = DateValue.defaultFormat;
                }
            }

            // Branch order matters. A format that StringUtil2.ch matches with "file" takes
            // precedence over every later branch, and the UTC file time of this value is passed to
            // StringUtil2.gR.
            if (StringUtil2.ch(format, "file"))
            {
                return StringUtil2.gR(dateTime.ToUniversalTime().ToFileTimeUtc());
            }
            else if ((StringUtil2.ch(format, "r") || "u".Equals(format)) ||
                forceUtc)
            {
                // The standard formats r and u, or any format when forceUtc is true, convert to
                // UTC first. This branch passes no culture, so the current thread culture applies.
                // With forceUtc it also comes before the UNIX and timezone branches.
                return dateTime.ToUniversalTime().ToString(format);
            }
            else if (StringUtil2.ch(format, "UNIX"))
            {
                // Unix seconds and milliseconds are computed from the UTC instant, with
                // Unspecified values treated as local by ToUniversalTime.
                return Convert.ToString(this.ToUnixSeconds());
            }
            else if (StringUtil2.ch(format, "UNIXMILIS"))
            {
                return Convert.ToString(this.ToUnixMilliseconds());
            }
            else if (!StringUtil2.ge(timezone))
            {
                // The implicit conversion to DateTimeOffset gives offset zero for a Utc value and
                // the machine's local offset for Local or Unspecified values.
                DateTimeOffset newDto = dateTime;

                // Applies the same suffix rule as the final branch before the zone shift: a format
                // ending in lowercase z turns a Utc value into local time, and a format ending in
                // uppercase Z turns a non-Utc value into UTC.
                if (dateTime.Kind == System.DateTimeKind.Utc && format.TrimEnd().EndsWith("z"))
                {
                    newDto = dateTime.ToLocalTime();
                }
                else if (dateTime.Kind != System.DateTimeKind.Utc && format.TrimEnd().EndsWith("Z"))
                {
                    newDto = dateTime.ToUniversalTime();
                }

                // destTs is the target zone's offset at this instant, daylight saving included.
                // FindTimeZone throws LocalizedException when the name cannot be resolved.
                TimeSpan destTs = DateValue.FindTimeZone(timezone).GetUtcOffset(newDto);
                TimeSpan origTs = TimeZoneInfo.Local.GetUtcOffset(newDto);

                // origTs is the offset the reading currently carries: the machine's local offset,
                // or zero when newDto's offset is zero.
                if (newDto.Offset == TimeSpan.Zero)
                {
                    origTs = TimeZoneInfo.Utc.GetUtcOffset(newDto);
                }

                // Each field is shifted by removing the original offset and adding the target one,
                // component by component. For a 20:30 reading at -05:00 and a +01:00 target, hs =
                // 20 - (-5) + 1 = 26; the minutes do not change because both offsets have zero
                // minutes.
                int ns = newDto.Millisecond - origTs.Milliseconds + destTs.Milliseconds;
                int ss = newDto.Second - origTs.Seconds + destTs.Seconds;
                int ms = newDto.Minute - origTs.Minutes + destTs.Minutes;
                int hs = newDto.Hour - origTs.Hours + destTs.Hours;
                int ds = newDto.Day - origTs.Days + destTs.Days;
                int fs = newDto.Month;
                int ys = newDto.Year;

                // Carries are normalized from the smallest unit up. C# division and remainder
                // truncate toward zero, so a negative value is corrected by adding one unit and
                // borrowing: ns = -200 leaves ss unchanged by the division, then becomes 800 with
                // ss reduced by 1.
                if (ns >= 1000 || ns < 0)
                {
                    ss = ss + (ns / 1000);
                    ns = ns % 1000;
                    if (ns < 0)
                    {
                        ns = 1000 + ns;
                        ss--;
                    }
                }

                // Seconds carry into minutes the same way, so ss = 75 gives one extra minute and
                // ss = 15.
                if (ss >= 60 || ss < 0)
                {
                    ms = ms + (ss / 60);
                    ss = ss % 60;
                    if (ss < 0)
                    {
                        ss = 60 + ss;
                        ms--;
                    }
                }

                // Minutes carry into hours; zones with half-hour offsets such as +05:30 produce
                // carries here.
                if (ms >= 60 || ms < 0)
                {
                    hs = hs + (ms / 60);
                    ms = ms % 60;
                    if (ms < 0)
                    {
                        ms = 60 + ms;
                        hs--;
                    }
                }

                // Hours carry into days: hs = 26 becomes ds + 1 with hs = 2, and hs = -3 becomes
                // ds - 1 with hs = 21.
                if (hs >= 24 || hs < 0)
                {
                    ds = ds + (hs / 24);
                    hs = hs % 24;
                    if (hs < 0)
                    {
                        hs = 24 + hs;
                        ds--;
                    }
                }

                // Only a day of 29 or more, or below 1, can leave its month, so every other day
                // skips this block.
                if (ds >= 29 || ds < 1)
                {
                    // Moving past the end of months 1 to 11 starts the next month at day 1, with
                    // month 2 allowed 29 days in leap years. For example, day 32 of month 1
                    // becomes day 1 of month 2.
                    if ((fs == 1 && ds > 31) || (fs == 2 && ds > (IsLeapYear(ys) ? 29 : 28)) || (fs == 3 && ds > 31) || (fs == 4 && ds > 30) || (fs == 5 && ds > 31) || (fs == 6 && ds > 30) || (fs == 7 && ds > 31) || (fs == 8 && ds > 31) || (fs == 9 && ds > 30) || (fs == 10 && ds > 31) || (fs == 11 && ds > 30))
                    {
                        fs++;
                        ds = 1;
                    }
                    else if (fs == 12 && ds > 31)
                    {
                        // Past the end of month 12, the value rolls into day 1 of month 1 of the
                        // next year.
                        fs = 1;
                        ds = 1;
                        ys++;
                    }
                    else if (ds < 1)
                    {
                        // The switch is keyed on the current month but yields the length of the
                        // previous month. Month 3 gives 28 or 29 for month 2, months 5, 7, 10 and
                        // 12 fall to 30 through the default, and the rest give 31.
                        switch (fs)
                        {
                            case 2:
                            case 4:
                            case 6:
                            case 8:
                            case 9:
                            case 11:
                            case 1:
                                ds = 31;
                                break;
                            case 3:
                                ds = IsLeapYear(ys) ? 29 : 28;
                                break;
                            default:
                                ds = 30;
                                break;
                        }
                        // Borrowing from month 1 moves to month 12 of the previous year; otherwise
                        // the month simply decreases.
                        if (fs == 1)
                        {
                            ys--;
                            fs = 12;
                        }
                        else
                        {
                            fs--;
                        }
                    }
                }

                // The rebuilt fields carry the target offset. DateTimeOffset throws
                // ArgumentException when that offset is not whole minutes or lies beyond 14 hours,
                // and ArgumentOutOfRangeException for invalid fields.
                newDto = new DateTimeOffset(ys, fs, ds, hs, ms, ss, ns, destTs);

                // A null culture formats with the current thread culture.
                if (culture != null)
                {
                    return newDto.ToString(format, culture);
                }
                else
                {
                    return newDto.ToString(format);
                }
            }
            else
            {
                // Without a zone, the same z/Z suffix rule keeps the printed offset or literal Z
                // consistent with the clock digits. For example, a Utc value formatted with
                // defaultFormat is converted to local before zzz prints the local offset.
                DateTime formatDt = dateTime;

                if (dateTime.Kind == DateTimeKind.Utc && format.TrimEnd().EndsWith("z"))
                {
                    formatDt = dateTime.ToLocalTime();
                }
                else if (dateTime.Kind != DateTimeKind.Utc && format.TrimEnd().EndsWith("Z"))
                {
                    formatDt = dateTime.ToUniversalTime();
                }

                if (culture != null)
                {
                    return formatDt.ToString(format, culture);
                }
                else
                {
                    return formatDt.ToString(format);
                }
            }
        }

        /// <summary>
        /// Converts the date to a string with the specified format and culture, returning the result.
        /// </summary>
        /// <param name="format">Format to use when formatting the string.</param> 
        /// <param name="forceUtc">Indicates whether to force the date to UTC before formatting return.</param>
        public string FormatInvariant(string format, bool forceUtc)
        {
            // Formatting with the invariant culture keeps digits, separators and month names the
            // same on every machine.
            return this.FormatInCulture(format, forceUtc, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the date in the default format as a string.
        /// </summary>
        public override string ToString()
        {
            // Uses defaultFormat without forcing UTC, so a Utc-kind value prints as local time
            // with the local offset.
            return this.Format(DateValue.defaultFormat);
        }

        /// <summary>
        /// Returns dates in UTC time.
        /// </summary>
        public virtual DateValue ToUtc()
        {
            // A null zone makes ToUtcInZone use ToUniversalTime.
            return this.ToUtcInZone(null);
        }

        /// <summary>
        /// Converts the local time into a UTC time.
        /// </summary>
        /// <param name="timeZone">TimeZoneInfo instance.</param>
        public DateValue ToUtcInZone(object timeZone)
        {
            DateTime destinationTime;
            if (timeZone != null)
            {
                // The clock reading is treated as wall time in the given zone. Kind is reset to
                // Unspecified because TimeZoneInfo.ConvertTimeToUtc throws when a Local or Utc
                // Kind disagrees with the source zone. The object must be a TimeZoneInfo, or the
                // cast throws InvalidCastException.
                destinationTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), (TimeZoneInfo)timeZone);
            }
            else
            {
                // ToUniversalTime treats Unspecified as local and leaves Utc values unchanged.
                destinationTime = dateTime.ToUniversalTime();
            }
            return new DateValue(destinationTime);
        }

        /// <summary>
        /// Converts the UTC time into the local timezone.
        /// </summary>
        public DateValue ToLocal()
        {
            // ToLocalTime treats Unspecified as UTC and leaves Local values unchanged, so a Local
            // value comes back with the same reading.
            return new DateValue(dateTime.ToLocalTime());
        }

        /// <summary>
        /// Returns a date adjusted from UTC time to the specified offset
        /// </summary>
        /// <param name="hours">The hours to adjust the UTC time by</param>
        /// <param name="minutes">The minutes to adjust the UTC time by</param>
        /// <param name="seconds">The seconds to adjust the UTC time by</param>
        /// <returns>A new DateValue built from the UTC time adjusted by hours, minutes, and seconds</returns>
        public DateValue ShiftByOffset(int hours, int minutes, int seconds)
        {
            // The added span is the machine's UTC offset at the moment of the call minus the
            // requested offset. The offset comes from DateTime.Now, not from this date, so it is
            // the current offset even for a date in another season. A local offset of +02:00 with
            // arguments (2, 0, 0) adds nothing.
            long localTimeTicks = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Ticks;
            long cusomtOffsetTicks = new System.TimeSpan(0,hours, minutes, seconds, 0).Ticks;
            long newTimeTicks = localTimeTicks - cusomtOffsetTicks;
            return new DateValue(this.dateTime.Add(new TimeSpan(newTimeTicks)));
        }

        /// <summary>
        /// Returns the date in shortdate format.
        /// </summary>
        public string ToShortDateString()
        {
            // Standard format d under the invariant culture gives MM/dd/yyyy.
            return this.Format("d");
        }

        /// <summary>
        /// Returns the date as ticks.
        /// </summary>
        public long GetTicks()
        {
            return dateTime.Ticks;
        }

        /// <summary>
        /// Return the year.
        /// </summary>
        public int GetYear()
        {
            return dateTime.Year;
        }

        /// <summary>
        /// The year that should be used when dealing with week number.
        /// </summary>
        public int GetIsoYear()
        {
            // Copies the ticks, moves to the Thursday of the same ISO week (4 minus the ISO
            // weekday) and returns that day's year. A Monday on day 30 of month 12 moves three
            // days forward into the next year, so its ISO year is the next calendar year.
            DateValue jal = new DateValue(this.GetTicks());
            jal.AddDays(4 - jal.GetIsoDayOfWeek());
            return jal.GetYear();
        }

        /// <summary>
        /// Returns the quarter of the year in which the date falls.
        /// </summary>
        public int GetQuarter()
        {
            int month = this.GetMonth();

            // Months 1 to 3 give 1, 4 to 6 give 2, 7 to 9 give 3, and 10 to 12 give 4.
            if (month >= 10)
                return 4;
            else if (month >= 7)
                return 3;
            else if (month >= 4)
                return 2;
            else return 1;
        }

        /// <summary>
        /// Returns the month.
        /// </summary>
        public int GetMonth()
        {
            return dateTime.Month;
        }

        /// <summary>
        /// Returns the day.
        /// </summary>
        public int GetDay()
        {
            return dateTime.Day;
        }

        /// <summary>
        /// Returns the day of the week.
        /// </summary>
        public int GetDayOfWeek()
        {
            // DayOfWeek numbers Sunday as 0 through Saturday as 6; DifferenceIn compares these
            // numbers directly.
            return (int)dateTime.DayOfWeek;
        }

        /// <summary>
        /// Returns the ISO day of the week (Monday = 1, Sunday = 7)
        /// </summary>
        public int GetIsoDayOfWeek()
        {
            int day = this.GetDayOfWeek();
            // Sunday moves from 0 to 7 so that Monday through Sunday run from 1 to 7.
            if (day == 0) day = 7;
            return day;
        }

        /// <summary>
        /// Returns the week of the year.
        /// </summary>
        public int GetWeekOfYear()
        {
            // Uses the current culture's calendar with FirstFullWeek and Sunday as the first day.
            // Days before the first full Sunday-started week count as the last week of the
            // previous year, so some early January dates give 52 or 53.
            System.Globalization.Calendar cal = System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar;
            return cal.GetWeekOfYear(dateTime, System.Globalization.CalendarWeekRule.FirstFullWeek, System.DayOfWeek.Sunday);
        }

        /// <summary>
        /// Returns the ISO week of the year.
        /// </summary>
        public int GetIsoWeek()
        {
            // Computes the ISO week from the day of year and the ISO weekday. Day 1 falling on a
            // Friday (weekday 5) gives (1 - 5 + 10) / 7 = 0 by integer division, meaning the day
            // belongs to the previous year's last week.
            int isoWeek = (GetDayOfYear() - GetIsoDayOfWeek() + 10) / 7;

            if (isoWeek == 0)
            { // Greatest day shift of the week was Sunday, so get the last week of the previous year
                // Day 31 of month 12 of the previous year lies in that year's last ISO week, so
                // its number is returned; for a Thursday on day 366, (366 - 4 + 10) / 7 = 53.
                DateValue previousYear = new DateValue(GetYear() - 1, 12, 31);
                return previousYear.GetIsoWeek();
            }

            // Week 53 stands only when the Thursday of that week falls in this year; otherwise the
            // days belong to week 1 of the next year. A Monday on day 365 of a leap year gives
            // (365 - 1 + 10) / 7 = 53, but GetIsoYear is the next year, so 1 is returned.
            if (isoWeek == 53) // There can be 52 or 53 ISO weeks depending on the year
            { // ISO compensation for the year boundary
                if (GetIsoYear() != GetYear())
                {
                    return 1;
                }
            }

            return isoWeek;
        }

        /// <summary>
        /// Returns the day of year.
        /// </summary>
        public int GetDayOfYear()
        {
            return dateTime.DayOfYear;
        }

        /// <summary>
        /// Returns the number of days in month.
        /// </summary>
        public int GetDaysInMonth()
        {
            // DaysInMonth accounts for leap years, giving 29 for month 2 of a leap year.
            return System.DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
        }

        /// <summary>
        /// Returns the hour.
        /// </summary>
        public int GetHour()
        {
            return dateTime.Hour;
        }

        /// <summary>
        /// Returns the minute.
        /// </summary>
        public int GetMinute()
        {
            return dateTime.Minute;
        }

        /// <summary>
        /// Returns the second.
        /// </summary>
        public int GetSecond()
        {
            return dateTime.Second;
        }

        /// <summary>
        /// Returns the milliscond.
        /// </summary>
        public int GetMillisecond()
        {
            return dateTime.Millisecond;
        }

        /// <summary>
        /// returns underlying DateTime object.
        /// </summary>
        public System.DateTime GetDateTime()
        {
            // Returns the DateTime struct by value, so changes to the copy do not affect this
            // instance.
            return dateTime;
        }

        /// <summary>
        /// Returns the Local Time zone offset in seconds from UTC time.
        /// </summary>
        public int GetUtcOffsetSeconds()
        {
            // Gives the offset of the machine's zone at this date in seconds, daylight saving
            // included; +05:30 gives 19800.
            return (int)System.TimeZone.CurrentTimeZone.GetUtcOffset(dateTime).TotalSeconds;
        }

        /// <summary>
        /// Sets the tag value.
        /// </summary>
        public void SetTag(int type)
        {
            this.tag = type;
        }

        /// <summary>
        /// Gets the tag value.
        /// </summary>
        public int GetTag()
        {
            return tag;
        }

        /// <summary>
        /// Rewrites a trailing zone name into a numeric offset so DateTime parsing can read it. The
        /// text is trimmed and returned unchanged when its last character is not a letter. Inputs
        /// over 12 characters are looked up in zoneAbbreviations, and a few suffixes are then
        /// handled by hand.
        /// </summary>
        private static string NormalizeTimeZone(string o)
        {
            // Input flagged by StringUtil2.ge is returned untouched, before Trim is called.
            if (StringUtil2.ge(o))
            {
                return o;
            }

            o = o.Trim();

            // Text already ending in something other than a letter, such as 10:00 +02:00, needs no
            // rewriting.
            if (o.Length == 0 || (o.Length > 0 && !Char.IsLetter(o[o.Length - 1])))
            {
                return o;
            }

            // Only longer inputs consult the table. tz is first StringHelper.Y(o, o.Length - 4);
            // if that has no entry, StringHelper.Y(tz, 1) is looked up instead. A hit replaces
            // every occurrence of tz in o with the offset string, because string.Replace is not
            // limited to the end.
            if (o.Length > 12)
            {
                string tz = StringHelper.Y(o, o.Length - 4);
                object key = DateValue.zoneAbbreviations.GetValue(tz);

                if (key == null)
                {
                    tz = StringHelper.Y(tz, 1);
                    key = DateValue.zoneAbbreviations.GetValue(tz);
                }

                if (key != null)
                {
                    o = o.Replace(tz, key.ToString());
                }
            }

            // The remaining checks work on an upper-cased copy. Codes 64 to 90 are '@' and 'A'
            // through 'Z', and any other last character returns o unchanged.
            char[] ult = o.ToUpperInvariant().ToCharArray();
            int len = ult.Length;

            if (len == 0 || (len > 0 && (ult[len - 1] < 64 || ult[len - 1] > 90)))
            {
                return o;
            }

            // A single letter after a space is replaced: 12:00 Z becomes 12:00 +00:00, and A, M, N
            // and Y get the offsets written below, while other letters are left alone. The cut
            // keeps everything up to and including the space.
            if (len >= 2 && ult[len - 2] == ' ')
            {
                if (ult[len - 1] == 'Z')
                {
                    o = o.Substring(0, o.LastIndexOf(" Z") + 1) + "+00:00";
                }
                else if (ult[len - 1] == 'A')
                {
                    o = o.Substring(0, o.LastIndexOf(" A") + 1) + "-01:00";
                }
                else if (ult[len - 1] == 'M')
                {
                    o = o.Substring(0, o.LastIndexOf(" M") + 1) + "-12:00";
                }
                else if (ult[len - 1] == 'N')
                {
                    o = o.Substring(0, o.LastIndexOf(" N") + 1) + "+01:00";
                }
                else if (ult[len - 1] == 'Y')
                {
                    o = o.Substring(0, o.LastIndexOf(" Y") + 1) + "+12:00";
                }
            }
            else if (len >= 3 && ult[len - 3] == ' ')
            {
                // UT after a space becomes +00:00 by the same cut-and-append step.
                if (ult[len - 1] == 'T' && ult[len - 2] == 'U')
                {
                    o = o.Substring(0, o.LastIndexOf(" UT") + 1) + "+00:00";
                }
            }
            else if (len >= 4 && ult[len - 4] == ' ' && ult[len - 1] == 'T')
            {
                // Three-letter North American names after a space become fixed offsets, with each
                // daylight form one hour ahead of its standard form. For 10:00 EST, LastIndexOf("
                // EST") is 5, so the first 6 characters are kept and the result is 10:00 -05:00.
                if (ult[len - 2] == 'M' && ult[len - 3] == 'G')
                {
                    o = o.Substring(0, o.LastIndexOf(" GMT") + 1) + "+00:00";
                }
                else if (ult[len - 2] == 'S' && ult[len - 3] == 'E')
                {
                    o = o.Substring(0, o.LastIndexOf(" EST") + 1) + "-05:00";
                }
                else if (ult[len - 2] == 'D' && ult[len - 3] == 'E')
                {
                    o = o.Substring(0, o.LastIndexOf(" EDT") + 1) + "-04:00";
                }
                else if (ult[len - 2] == 'S' && ult[len - 3] == 'C')
                {
                    o = o.Substring(0, o.LastIndexOf(" CST") + 1) + "-06:00";
                }
                else if (ult[len - 2] == 'D' && ult[len - 3] == 'C')
                {
                    o = o.Substring(0, o.LastIndexOf(" CDT") + 1) + "-05:00";
                }
                else if (ult[len - 2] == 'S' && ult[len - 3] == 'M')
                {
                    o = o.Substring(0, o.LastIndexOf(" MST") + 1) + "-07:00";
                }
                else if (ult[len - 2] == 'D' && ult[len - 3] == 'M')
                {
                    o = o.Substring(0, o.LastIndexOf(" MDT") + 1) + "-06:00";
                }
                else if (ult[len - 2] == 'S' && ult[len - 3] == 'P')
                {
                    o = o.Substring(0, o.LastIndexOf(" PST") + 1) + "-08:00";
                }
                else if (ult[len - 2] == 'D' && ult[len - 3] == 'P')
                {
                    o = o.Substring(0, o.LastIndexOf(" PDT") + 1) + "-07:00";
                }
            }

            // Anything unmatched comes back trimmed but otherwise unchanged, and DateTime parsing
            // then decides whether it is acceptable.
            return o;
        }

        /// <summary>
        /// Returns a DateValue from a Unix time value.
        /// </summary>
        /// <param name="ux">Unix time value to convert from.</param>
        /// <param name="forceLocal">forceLocal Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        public static DateValue FromUnixSeconds(long ux, bool forceLocal)
        {
            // Seconds become milliseconds and are handled by FromUnixMilliseconds. A result beyond
            // the DateTime range makes AddMilliseconds throw ArgumentOutOfRangeException.
            return DateValue.FromUnixMilliseconds(ux * 1000, forceLocal);
        }

        /// <summary>
        /// Returns a DateValue from a Unix Milliseconds time value.
        /// </summary>
        /// <param name="ux">Unix Milliseconds time value to convert from.</param>
        /// <param name="forceLocal">forceLocal Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        public static DateValue FromUnixMilliseconds(long ux, bool forceLocal)
        {
            // Starts at the epoch, built as Unspecified and relabelled Utc, so the milliseconds
            // are added to a UTC instant: 86,400,000 gives midnight UTC one day after the epoch.
            DateValue ii220 = new DateValue(1970, 1, 1, 0, 0, 0, 0);
            ii220.dateTime = DateTime.SpecifyKind(ii220.dateTime, DateTimeKind.Utc);
            ii220.AddMilliseconds(ux);
            if (forceLocal)
            {
                // forceLocal converts the UTC instant to the machine's local time with Kind Local.
                // The instant stays the same; only the clock reading moves.
                ii220.dateTime = ii220.dateTime.ToLocalTime();
            }
            return ii220;
        }

        /// <summary>
        /// Returns a DateValue from a ticks value.
        /// </summary>
        /// <param name="ux">Ticks value since 1/1/0001 to convert from.</param>
        /// <param name="forceLocal">forceLocal Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        public static DateValue FromTicks(long ux, bool forceLocal)
        {
            // Ticks are taken as UTC by relabelling the Unspecified value, then optionally
            // converted to local in the same way as FromUnixMilliseconds.
            DateValue ii220 = new DateValue(ux, false);
            ii220.dateTime = DateTime.SpecifyKind(ii220.dateTime, DateTimeKind.Utc);
            if (forceLocal)
            {
                ii220.dateTime = ii220.dateTime.ToLocalTime();
            }
            return ii220;
        }

        /// <summary>
        /// Returns the date as a unix (seconds) value.
        /// </summary>
        public long ToUnixSeconds()
        {
            // Integer division truncates toward zero, so -1500 ms becomes -1 second rather than
            // -2.
            return this.ToUnixMilliseconds() / 1000;
        }

        /// <summary>
        /// Returns the date as a unix miliseconds value.
        /// </summary>
        public long ToUnixMilliseconds()
        {
            // ToUniversalTime treats an Unspecified value as local before the UTC epoch is
            // subtracted, and the cast drops fractional milliseconds.
            return (long)(dateTime.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>
        /// Returns a DateValue from an ODATA string
        /// </summary>
        /// <param name="input">ODATA string to convert</param>
        /// <param name="forceLocal">forceLocal Boolean value that indicates whether the date should be returned as local time rather than UTC.</param>
        public static DateValue FromODataDate(string input, bool forceLocal)
        {
            DateValue ii220;
            try
            {
                // works
                // "Date(+1277269811060)/"
                // "Date(+1277269811060-0234)/"
                // "Date(-1277269811060)/"
                // "Date(-1277269811060-0234)/"
                string text = input;
                // The inner text is taken with StringHelper.e from stripIdx + 5, just past the
                // five characters of Date(, up to the index of the first ')'. Text without Date(
                // is used whole.
                int stripIdx = input.IndexOf("Date(");

                if (stripIdx >= 0)
                {
                    text = StringHelper.e(input, stripIdx + 5, input.IndexOf(")"));
                }

                bool negate = false;
                // The offset sign is the last '+' or, if there is none, the last '-'. A sign at
                // index 0 belongs to the timestamp and means no offset, because only tzIdx > 0
                // splits the text. In -1277269811060-0234 the last '-' is at index 14, which
                // splits off -0234.
                int tzIdx = text.LastIndexOf("+");

                if (tzIdx < 0)
                {
                    tzIdx = text.LastIndexOf("-");
                }
                else
                {
                    // negate records that the offset was found with '+', so that sign character is
                    // skipped when the offset text is taken below; with '-', the sign stays in the
                    // text.
                    negate = true;
                }

                long unixTime = 0;

                // The timestamp is everything before the offset sign, read by StringUtil2.cG with
                // 0 as its second argument; without an offset, the whole text is read.
                if (tzIdx > 0)
                {
                    unixTime = StringUtil2.cG(StringHelper.e(text, 0, tzIdx), 0L);
                }
                else
                {
                    unixTime = StringUtil2.cG(text, 0L);
                }

                // The sum counts milliseconds from the DateTime start, and multiplying by 10000
                // turns it into ticks, because a tick is 100 nanoseconds.
                unixTime = unixTime + 62135596800000L;  //Jan 1, 0000
                unixTime = unixTime * 10000L; //convert to ticks

                // forceLocal false labels the ticks Utc and true labels them Local; the value
                // itself is not shifted here.
                ii220 = new DateValue(unixTime, false, forceLocal);

                if (tzIdx > 0)
                {
                    // Only whole hours of the offset are applied, because the number from
                    // StringUtil2.gU is divided by 100 with integer division. An offset read as
                    // 530 adds 5 hours, and -0234 read as -234 adds -2.
                    String sTZ = StringHelper.Y(text, negate ? tzIdx + 1 : tzIdx);
                    ii220.AddHours(StringUtil2.gU(sTZ) / 100);
                }
            }
            catch (System.Exception e)
            {
                // Any exception falls back to tick 0 labelled Utc instead of propagating, so
                // malformed input yields the earliest DateTime rather than an error.
                ii220 = new DateValue(0, false, false);
            }

            // The value ends in local time: a Utc-labelled value is converted and a Local-labelled
            // one is unchanged, so the result has Kind Local either way.
            ii220.dateTime = ii220.dateTime.ToLocalTime();

            return ii220;
        }

        /// <summary>
        /// Parses an Olsen timezone and returns a BCL compatible TimeZoneInfo object.
        /// </summary>
        /// <param name="timeZone">Olsen timezone id to convert.</param>
        public static System.TimeZoneInfo FindTimeZone(string timeZone)
        {
            // Tries the name as a system id first, then maps it through olsonToWindows and tries
            // again. Only TimeZoneNotFoundException triggers the mapping. Other exceptions from
            // the lookup, and the LocalizedException that ResolveWindowsZone throws for an
            // unmapped name, reach the caller.
            System.TimeZoneInfo destTz = null;

            try
            {
                destTz = System.TimeZoneInfo.FindSystemTimeZoneById(timeZone);
            }
            catch (System.TimeZoneNotFoundException e)
            {
                // For example, when the system rejects Europe/Paris, the table gives Romance
                // Standard Time, which is looked up next.
                String olsenTz = ResolveWindowsZone(timeZone);

                try
                {
                    destTz = System.TimeZoneInfo.FindSystemTimeZoneById(olsenTz);
                }
                catch (System.TimeZoneNotFoundException x)
                {
                    // The second failure uses the same message as ResolveWindowsZone, so callers
                    // see the same error text whichever step failed.
                    throw new LocalizedException("Unable to resolve the timezone \"" + timeZone + "\" to one recognized by the system.");
                }

            }

            return destTz;
        }

        /// <summary>
        /// Convert an Olsen timezone to a Windows system timezone.
        /// </summary>
        /// <param name="timeZone">Olsen timezone id to convert.</param>
        public static string ResolveWindowsZone(string timeZone)
        {
            // Exact key lookup; an id absent from the table throws LocalizedException rather than
            // returning null.
            if (DateValue.olsonToWindows.ContainsKey(timeZone))
            {
                return DateValue.olsonToWindows.Get(timeZone);
            }
            else
            {
                throw new LocalizedException("Unable to resolve the timezone \"" + timeZone + "\" to one recognized by the system.");
            }
        }
    }
}
