/*
 * MimeBodyPart is a MimeEntity built from a flag and a parent MultipartMessage, or from a file
 * name, content type and header text; an empty content type keeps the inherited default.
 */
namespace DataAccess
{
    internal sealed class MimeBodyPart : MimeEntity
    {
        public MimeBodyPart(bool d, MultipartMessage g) : base(d, g) { }

        public MimeBodyPart() : this("", "", "") { }

        public MimeBodyPart(string d) : this(d, "", "") { }

        public MimeBodyPart(string d, string g, string h)
        {
            SetFileName(d);
            if (g.Length > 0)
            {
                SetContentType(g);
            }
            LoadHeaderText(h);
        }

        public DataStream GetTransferEncoding()
        {
            return GetDataSource();
        }
    }
}
