/*
 * Turns a byte count in the attribute value into a short readable size, using the largest of GB,
 * MB or KB that the number reaches and plain bytes otherwise. Parse or format failures come back
 * as MIRORELException.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class FileSizeFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([bytes])]' desc='Returns a readable, formatted size.'>" +
                "  <input name='bytes' desc='The optional size in bytes.'/>" +
                "  <output desc='The formatted size.'/>" +
                "</mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            string fileSize = "";

            try
            {
                // This parse uses the current culture. Non-numeric text is rethrown as an
                // MIRORELException.
                double fSize = double.Parse(dValA);

                // Thresholds are powers of 1024 checked from the largest down, so 1536 gives '1.5
                // KB' and 1500000 gives '1.43 MB'. '##.##' keeps at most two decimals and drops
                // trailing zeros.
                if (fSize >= 1073741824)
                {
                    fileSize = string.Format("{0:##.##}", fSize / 1073741824) + " GB";
                }
                else if (fSize >= 1048576)
                {
                    fileSize = string.Format("{0:##.##}", fSize / 1048576) + " MB";
                }
                else if (fSize >= 1024)
                {
                    fileSize = string.Format("{0:##.##}", fSize / 1024) + " KB";
                }
                else
                {
                    fileSize = string.Format("{0:##}", fSize) + " Bytes";
                }
            }
            catch (Exception ex)
            {
                throw new MIRORELException("GetFileSize", ex.Message);
            }

            return fileSize;
        }
    }
}
