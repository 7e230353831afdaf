/*
 * Holds one address with its display name, comment and rank, formats it for display, and treats
 * two entries as equal when their address and rank match.
 */
using System;

namespace ODataProvider
{
    internal sealed class AddressEntry : AmqpObject
    {
        private int rank;
        /// <summary>
        /// Delegates with empty strings and rank 0, so Format and Equals get no null field from
        /// this constructor.
        /// </summary>
        public AddressEntry()
            : this("", "", "", 0)
        {
        }

        private string displayName = "";

        private string address = "";

        private string comment = "";
        public AddressEntry(string displayName, string address, string comment, int rank)
        {
            this.displayName = displayName;
            this.address = address;
            this.comment = comment;
            this.rank = rank;
        }

        public string GetAddress()
        {
            return this.address;
        }

        public string GetComment()
        {
            return this.comment;
        }

        public int GetRank()
        {
            return this.rank;
        }

        public void SetRank(int value)
        {
            this.rank = value;
        }

        /// <summary>
        /// With display name D and address A this yields "D" &lt;A&gt;, with D in quotes and A in
        /// angle brackets; an empty display name yields just A.
        /// </summary>
        public string Format()
        {
            if (this.displayName.Length > 0)
            {
                return "\"" + this.displayName + "\" <" + this.address + ">";
            }
            return this.address;
        }

        /// <summary>
        /// Display name and comment play no part in equality, so entries that differ only there
        /// compare equal; GetHashCode uses the same two fields to stay consistent with this.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is AddressEntry)
            {
                AddressEntry entry = (AddressEntry)other;
                return this.address.Equals(entry.GetAddress()) && this.rank == entry.GetRank();
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The unchecked context lets the multiply by 31 wrap on large hashes instead of
            // throwing.
            return unchecked(this.address.GetHashCode() * 31 + this.rank);
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
