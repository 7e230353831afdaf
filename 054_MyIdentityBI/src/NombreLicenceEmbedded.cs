/*
 * Holds a license count as an immutable value that serializes under the contract name
 * CountLicenseEmbedded, with a single Count member. Equality, ordering and hashing all look only
 * at that count. The arithmetic operators return a plain int rather than a new wrapper, so sums
 * and differences can mix wrapped and raw counts, but the result must be wrapped again to be used
 * as this type. The default value of the struct holds a count of 0.
 */
namespace MyIdentity.BI
{
    using System.Runtime.Serialization;

    [DataContract(Name = "CountLicenseEmbedded", Namespace = "TelbeZa.DataContract")]
    public readonly struct NombreLicenceEmbedded : System.IEquatable<NombreLicenceEmbedded>
    {
        /// <summary>
        /// The serializer reads and writes this private readonly field directly, so a deserialized
        /// value can carry a count that never went through the constructor.
        /// </summary>
        [DataMember(Name = "Count")]
        private readonly int m_NbreLicence;

        /// <summary>
        /// Any int is accepted, including zero and negative counts; no range is enforced.
        /// </summary>
        public NombreLicenceEmbedded(int nbreLicence)
        {
            this.m_NbreLicence = nbreLicence;
        }

        public int NombreLicence
        {
            get
            {
                return this.m_NbreLicence;
            }
        }

        /// <summary>
        /// Multiplies the count by 10000; for example, a count of 3 gives 30000.
        /// </summary>
        internal int GetScaledCount()
        {
            return this.NombreLicence * 10000;
        }

        /// <summary>
        /// True only for counts of 2 or more; 0, 1 and negative counts give false.
        /// </summary>
        public bool IsSuperieurA1()
        {
            return this.NombreLicence > 1;
        }

        public static bool operator ==(NombreLicenceEmbedded a, NombreLicenceEmbedded b)
        {
            return a.NombreLicence == b.NombreLicence;
        }

        public static bool operator !=(NombreLicenceEmbedded a, NombreLicenceEmbedded b)
        {
            return a.NombreLicence != b.NombreLicence;
        }

        public static bool operator >(NombreLicenceEmbedded a, NombreLicenceEmbedded b)
        {
            return a.NombreLicence > b.NombreLicence;
        }

        public static bool operator <(NombreLicenceEmbedded a, NombreLicenceEmbedded b)
        {
            return a.NombreLicence < b.NombreLicence;
        }

        /// <summary>
        /// Returns int, not NombreLicenceEmbedded: 3 + 4 gives the int 7.
        /// </summary>
        public static int operator +(NombreLicenceEmbedded a, NombreLicenceEmbedded b)
        {
            return a.NombreLicence + b.NombreLicence;
        }

        public static int operator -(NombreLicenceEmbedded a, NombreLicenceEmbedded b)
        {
            return a.NombreLicence - b.NombreLicence;
        }

        public static int operator +(int a, NombreLicenceEmbedded b)
        {
            return a + b.NombreLicence;
        }

        public static int operator -(int a, NombreLicenceEmbedded b)
        {
            return a - b.NombreLicence;
        }

        public static int operator +(NombreLicenceEmbedded a, int b)
        {
            return a.NombreLicence + b;
        }

        public static int operator -(NombreLicenceEmbedded a, int b)
        {
            return a.NombreLicence - b;
        }

        public bool Equals(NombreLicenceEmbedded other)
        {
            return NombreLicence == other.NombreLicence;
        }

        public override bool Equals(object obj)
        {
            if (obj is NombreLicenceEmbedded whois)
            {
                return this.Equals(whois);
            }

            return false;
        }

        /// <summary>
        /// The hash is the count itself, so values that are equal under Equals always share a hash
        /// code.
        /// </summary>
        public override int GetHashCode()
        {
            return this.NombreLicence;
        }
    }
}
