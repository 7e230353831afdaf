/*
 * Holds a mutable key and value string with a critical flag, as a BaseCommand that can be cloned.
 * The parameterless and two-argument constructors both default critical to true, and the
 * parameterless one starts with an empty key and value.
 */
namespace DataAccess
{
    internal sealed class FlaggedEntry : BaseCommand
    {
        private string key;
        private string value;
        private bool critical;

        public FlaggedEntry()
            : this("", "", true)
        {
        }

        public FlaggedEntry(string entryKey, string entryValue)
            : this(entryKey, entryValue, true)
        {
        }

        public FlaggedEntry(string entryKey, string entryValue, bool isCritical)
        {
            key = entryKey;
            this.value = entryValue;
            critical = isCritical;
        }

        public string GetKey()
        {
            return key;
        }

        public string GetValue()
        {
            return this.value;
        }

        public bool IsCritical()
        {
            return critical;
        }

        public void SetKey(string entryKey)
        {
            key = entryKey;
        }

        public void SetValue(string entryValue)
        {
            this.value = entryValue;
        }

        /// <summary>
        /// This is a shallow copy, but the fields are strings and a bool, so later SetKey or
        /// SetValue calls on either copy do not affect the other.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
