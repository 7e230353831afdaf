/*
 * Holds nine values (five strings, a size and three more strings) as one record. Only the last
 * three strings have getters, and Clone returns a shallow copy.
 */
namespace ODataProvider
{
    internal sealed class RecordInfo : AmqpObject
    {
        private string part3;

        private string part5;

        private string part4;

        private string part1;

        private long size;

        private string part2;

        private string pendingText;

        private string checksumText;

        private string hashText;
        /// <summary>
        /// Values are stored exactly as given, so a null passed in comes back unchanged from the
        /// getters.
        /// </summary>
        public RecordInfo(string part1, string part2, string part3, string part4, string part5, long size, string pendingText, string checksumText, string hashText)
        {
            this.part1 = part1;
            this.part2 = part2;
            this.part3 = part3;
            this.part4 = part4;
            this.part5 = part5;
            this.size = size;
            this.pendingText = pendingText;
            this.checksumText = checksumText;
            this.hashText = hashText;
        }

        /// <summary>
        /// Every string starts as "" and size as 0, so the getters on a default record never return
        /// null.
        /// </summary>
        public RecordInfo()
        {
            this.part1 = "";
            this.part2 = "";
            this.part3 = "";
            this.part4 = "";
            this.part5 = "";
            this.size = 0L;
            this.pendingText = "";
            this.checksumText = "";
            this.hashText = "";
        }

        public string GetPendingText()
        {
            return this.pendingText;
        }

        public string GetChecksumText()
        {
            return this.checksumText;
        }

        public string GetHashText()
        {
            return this.hashText;
        }

        /// <summary>
        /// MemberwiseClone copies fields only; since strings are immutable, the clone and the
        /// original still cannot affect each other.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
