/*
 * Wraps a single string, which defaults to "" when none is given; Clone returns a shallow copy.
 */
using System.Security.Cryptography;

namespace ODataProvider
{
    internal sealed class TextValue : AmqpObject
    {
        private string text;

        public TextValue(string text)
        {
            this.text = text;
        }

        public TextValue()
        {
            this.text = "";
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
