/*
 * Holds a reason code and a reason text and writes them as a failure record whose layout depends
 * on the level passed to WriteFailure.
 */
namespace DataAccess
{
    sealed class FailureRecord
    {
        int reasonCode;
        string reasonText;
        //-------------------------------------------------------------------------------
        public FailureRecord()
        {
            Reset();
        }
        //-------------------------------------------------------------------------------
        public void Reset()
        {
            reasonCode = 0;
            reasonText = "";
        }
        public void SetReasonCode(int a)
        {
            reasonCode = a;
        }

        public void SetReasonText(string a)
        {
            reasonText = a;
        }
        //-------------------------------------------------------------------------------
        public void WriteFailure(PacketBuffer a, int b)
        {
            // At level 3 the record is F, the two-digit code, a three-digit UTF-8 byte count, the
            // ResolveAbortText text and the terminator. At level 0 it is only F and the code.
            // Other levels add the terminator without text. A zero code at level 3 writes F, 00,
            // 000 and the terminator.
            var text = (reasonCode == 0) ? "00" : OftpMessages.FormatTwoDigit(reasonCode);
            var flag = b == 3;
            if (flag)
            {
                var array = StringUtil2.GetUtf8Bytes((reasonCode == 0) ? "" : OftpMessages.ResolveAbortText(reasonCode, reasonText));
                a.WriteString("F");
                a.WriteString(text);
                a.WriteFixedNumber(array.Length, 3, "ESID reson");
                a.WriteBytes(array);
                a.WriteBytes(EmptyBytes.Terminator);
                return;
            }

            var flag2 = b == 0;
            if (flag2)
            {
                a.WriteString("F");
                a.WriteString(text);
                return;
            }

            a.WriteString("F");
            a.WriteString(text);
            a.WriteBytes(EmptyBytes.Terminator);
        }
    }
}
