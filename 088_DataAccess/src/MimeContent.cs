/*
 * Holds one MIME part's headers and payload: content type, content id, file name, description,
 * charset and data bytes, with defaults for an X12 part. Setting the content type extracts its
 * charset parameter, and setting the content id also derives the file name.
 */
using System;

namespace DataAccess
{
    internal partial class MimeContent : BaseCommand
    {
        private string charset = null;
        private DataStream decodedContent = null;
        private DataStream encodedContent = null;
        private byte[] data = ByteConstants.f;
        private string contentType = "application/edi-x12";
        private string contentId = "";
        private string fileName = "rfc1767.edi";
        private string contentDescription = "";

        public MimeContent() { }

        public MimeContent(string d, string h)
        {
            SetContentId(d);
            SetContentType(h);
        }

        public MimeContent(string d, string h, string j) : this(d, h)
        {
            SetFileName(j);
        }

        public byte[] GetData()
        {
            return data;
        }

        public void SetData(byte[] d)
        {
            // A null array becomes ByteConstants.f, so GetData never returns null.
            data = ((d != null) ? d : ByteConstants.f);
        }

        public string GetContentType()
        {
            return contentType;
        }

        /// <summary>
        /// Each charset parameter found overwrites charset, so the last one wins; a type with none
        /// keeps the earlier charset.
        /// </summary>
        public void SetContentType(string d)
        {
            contentType = d;
            ObjectList3 parameters = OptionPair.ParseParameters(d);
            for (int i = 0; i < parameters.Count; i++)
            {
                OptionPair parameter = (OptionPair) parameters[i];
                if (parameter.MatchesKey("charset"))
                {
                    charset = parameter.GetValue();
                }
            }
        }

        public string GetContentId()
        {
            return contentId;
        }

        /// <summary>
        /// The file name comes from new TempFile(d).Y(); SetRawContentId stores the id without
        /// touching the name.
        /// </summary>
        public void SetContentId(string d)
        {
            contentId = d;
            SetFileName(new TempFile(d).Y());
        }

        public void SetRawContentId(string d)
        {
            contentId = d;
        }

        public void SetContentDescription(string d)
        {
            contentDescription = d;
        }

        public DataStream GetDecodedContent()
        {
            return decodedContent;
        }

        public DataStream GetEncodedContent()
        {
            return encodedContent;
        }

        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Null or empty input keeps the current name. Leading and trailing double quotes are
        /// skipped before StringUtil2.o receives the bounds. For the seven characters of x.edi
        /// wrapped in quotes, i is 1 and j is 6.
        /// </summary>
        public void SetFileName(string d)
        {
            if (d != null && !d.Equals(""))
            {
                int i = 0;
                int j;
                for (j = d.Length; i < d.Length && d[i] == '"'; i++) ;
                while (j > i && d[j - 1] == '"')
                {
                    j--;
                }
                fileName = StringUtil2.o(d, i, j);
            }
        }

        public void SetCharset(string d)
        {
            charset = d;
        }

        public override string LN()
        {
            return charset;
        }
    }
}
