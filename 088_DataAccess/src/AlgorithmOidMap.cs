/*
 * Two-way lookup between algorithm names and dotted identifier strings, backed by one static table
 * that is searched in array order. ToOid and ToName compare with case-sensitive ordinal string
 * equality and return their input unchanged when nothing matches, including null and empty input.
 * Several names share one identifier, so a name-to-identifier-to-name round trip can give back a
 * different name.
 */
using System;
using System.Runtime.CompilerServices;
namespace DataAccess
{
    internal sealed class AlgorithmOidMap
    {
        public string Name = "";
        public string Oid = "";
        public AlgorithmOidMap(string a, string b)
        {
            this.Name = a;
            this.Oid = b;
        }
        /// <summary>
        /// Returns the Oid of the first entry whose Name equals a exactly. For example, "SHA256"
        /// gives "2.16.840.1.101.3.4.2.1", while "sha256" matches no entry and is returned as it
        /// is.
        /// </summary>
        internal static string ToOid(string a)
        {
            if (a != null && a.Length > 0)
            {
                for (int i = 0; i < AlgorithmOidMap.entries.Length; i++)
                {
                    if (a.Equals(AlgorithmOidMap.entries[i].Name))
                    {
                        return AlgorithmOidMap.entries[i].Oid;
                    }
                }
            }
            return a;
        }
        /// <summary>
        /// The first match wins, so an identifier shared by several names gives the earliest one.
        /// "1.2.840.113549.3.2" gives "RC2", never "RC2CBC", and "2.16.840.1.101.3.4.2.1" gives
        /// "SHA256" rather than "SHA-256".
        /// </summary>
        internal static string ToName(string a)
        {
            if (a != null && a.Length > 0)
            {
                for (int i = 0; i < AlgorithmOidMap.entries.Length; i++)
                {
                    if (a.Equals(AlgorithmOidMap.entries[i].Oid))
                    {
                        return AlgorithmOidMap.entries[i].Name;
                    }
                }
            }
            return a;
        }
        /// <summary>
        /// Order matters only for ToName, because ToOid finds each name at most once. Putting a new
        /// alias after the name it shares an identifier with leaves ToName's answers unchanged.
        /// </summary>
        private static AlgorithmOidMap[] entries = new AlgorithmOidMap[]
        {
            new AlgorithmOidMap("RC2", "1.2.840.113549.3.2"),
            new AlgorithmOidMap("RC2CBC40", "1.2.840.113549.3.2"),
            new AlgorithmOidMap("RC2CBC64", "1.2.840.113549.3.2"),
            new AlgorithmOidMap("RC2CBC128", "1.2.840.113549.3.2"),
            new AlgorithmOidMap("SHA1", "1.3.14.3.2.26"),
            new AlgorithmOidMap("MD2", "1.2.840.113549.2.2"),
            new AlgorithmOidMap("MD5", "1.2.840.113549.2.5"),
            new AlgorithmOidMap("MD2RSA", "1.2.840.113549.1.1.2"),
            new AlgorithmOidMap("MD4RSA", "1.2.840.113549.1.1.3"),
            new AlgorithmOidMap("MD5RSA", "1.2.840.113549.1.1.4"),
            new AlgorithmOidMap("SHA1RSA", "1.2.840.113549.1.1.5"),
            new AlgorithmOidMap("RC2CBC", "1.2.840.113549.3.2"),
            new AlgorithmOidMap("RC4", "1.2.840.113549.3.4"),
            new AlgorithmOidMap("DES", "1.3.14.3.2.7"),
            new AlgorithmOidMap("3DES", "1.2.840.113549.3.7"),
            new AlgorithmOidMap("DESCBC", "1.3.14.3.2.7"),
            new AlgorithmOidMap("3DESCBC", "1.2.840.113549.3.7"),
            new AlgorithmOidMap("DES_EDE3_CBC", "1.2.840.113549.3.7"),
            new AlgorithmOidMap("AES", "2.16.840.1.101.3.4.1.2"),
            new AlgorithmOidMap("AESCBC128", "2.16.840.1.101.3.4.1.2"),
            new AlgorithmOidMap("AESCBC192", "2.16.840.1.101.3.4.1.22"),
            new AlgorithmOidMap("AESCBC256", "2.16.840.1.101.3.4.1.42"),
            new AlgorithmOidMap("AESGCM", "2.16.840.1.101.3.4.1.6"),
            new AlgorithmOidMap("AESGCM128", "2.16.840.1.101.3.4.1.6"),
            new AlgorithmOidMap("AESGCM192", "2.16.840.1.101.3.4.1.26"),
            new AlgorithmOidMap("AESGCM256", "2.16.840.1.101.3.4.1.46"),
            new AlgorithmOidMap("SHA256", "2.16.840.1.101.3.4.2.1"),
            new AlgorithmOidMap("SHA-256", "2.16.840.1.101.3.4.2.1"),
            new AlgorithmOidMap("SHA384", "2.16.840.1.101.3.4.2.2"),
            new AlgorithmOidMap("SHA-384", "2.16.840.1.101.3.4.2.2"),
            new AlgorithmOidMap("SHA512", "2.16.840.1.101.3.4.2.3"),
            new AlgorithmOidMap("SHA-512", "2.16.840.1.101.3.4.2.3"),
            new AlgorithmOidMap("SHA224", "2.16.840.1.101.3.4.2.4"),
            new AlgorithmOidMap("SHA-224", "2.16.840.1.101.3.4.2.4")
        };
    }
}
