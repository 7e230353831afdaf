/*
 * Holds eight strings and a long as one record with no accessors; Clone returns a shallow
 * memberwise copy.
 */
namespace ODataProvider
{
    internal sealed class TicketRecord : AmqpObject
    {
        private string text4;

        private string text2;

        private string text3;

        private string text1;

        private string text6;

        private string text5;

        private long number;

        private string text7;

        private string text8;
        /// <summary>
        /// The parameter order differs from the field order: the number comes second, right after
        /// text1. Each value still goes to the field with the same name.
        /// </summary>
        public TicketRecord(string text1, long number, string text2, string text3, string text4, string text5, string text6, string text7, string text8)
        {
            this.text4 = text4;
            this.text2 = text2;
            this.text3 = text3;
            this.text1 = text1;
            this.text6 = text6;
            this.text5 = text5;
            this.number = number;
            this.text7 = text7;
            this.text8 = text8;
        }

        /// <summary>
        /// Every string starts as "" and number as 0, so a default record holds no nulls.
        /// </summary>
        public TicketRecord()
        {
            this.text4 = "";
            this.text2 = "";
            this.text3 = "";
            this.text1 = "";
            this.text6 = "";
            this.text5 = "";
            this.number = 0L;
            this.text7 = "";
            this.text8 = "";
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
