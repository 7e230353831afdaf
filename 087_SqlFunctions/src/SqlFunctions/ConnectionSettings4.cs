/*
 * Holds per-connection settings: a name, an element type, a data type, two cultures and a flag
 * read once from the connection defaults, with getters that supply a default when a value is
 * unset.
 */
using System;
using System.Globalization;

namespace SqlFunctions
{
	internal class ConnectionSettings4
	{
        private string name;

        // The Connect driver's data access (CreateAccess builds it): the queries and metadata go to the Connect server.
        private Type elementType = typeof(BatchDataAccess);

        private Type dataType;

        /// <summary>
        /// Null until IsRealDb first runs; after that the first answer is kept for the life of the
        /// object.
        /// </summary>
        private bool? isRealDb;

        private CultureInfo culture;

        private CultureInfo fallbackCulture;

        public string GetName()
        {
            return name;
        }

        public void SetName(string nm)
        {
            name = nm;
        }

        public Type GetElementType()
        {
            return elementType;
        }

        public Type GetDataType()
        {
            return dataType;
        }

        public CultureInfo GetCulture()
        {
            // An unset or null-assigned culture falls back to the thread's current culture, read
            // at call time.
            if (culture == null)
            {
                return CultureInfo.CurrentCulture;
            }
            return culture;
        }

        public void SetCulture(CultureInfo km)
        {
            culture = km;
        }

        public CultureInfo GetFallbackCulture()
        {
            // Unlike GetCulture, the default for an unset fallback culture is the invariant
            // culture.
            if (fallbackCulture == null)
            {
                return CultureInfo.InvariantCulture;
            }
            return fallbackCulture;
        }

        public void SetFallbackCulture(CultureInfo mi)
        {
            fallbackCulture = mi;
        }

        public bool IsRealDb()
        {
            if (!isRealDb.HasValue)
            {
                // Only a value equal to TRUE, ignoring case, gives true; any other value gives
                // false, and later changes to the default are not seen.
                isRealDb = StringUtil2.EqualsIgnoreCase(ConnectionDefaults.GetValue("RealDB"), "TRUE");
            }
            return isRealDb.Value;
		}
	}
}
