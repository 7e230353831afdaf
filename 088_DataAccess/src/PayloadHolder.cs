/*
 * Holds a request-style payload: a body, a header collection, and a flag that is true only when
 * there is a non-empty body and at least one header. Both setters recompute that flag after their
 * change, so SetBody and SetHeaders may be called in either order.
 */
namespace DataAccess
{
    internal sealed class PayloadHolder
    {
        private object context;

        private byte[] body;

        private bool hasPayload;

        private HeaderCollection headers = new HeaderCollection();

        private string rawText = "";

        public PayloadHolder()
        {
        }

        private void Reset()
        {
            this.context = null;
            this.body = null;
            headers.Clear();
            hasPayload = false;
            this.rawText = "";
        }

        private void ThrowMissingContext()
        {
            throw new EdiException(4002, "Cannot obtain HTTP request context");
        }

        /// <summary>
        /// When no body is stored, the shared EmptyBytes.Value is returned while no context is
        /// held; with a context held, EdiException 4002 is thrown.
        /// </summary>
        public byte[] GetBody()
        {
            if (this.body == null)
            {
                if (this.context == null)
                {
                    return EmptyBytes.Value;
                }
                this.ThrowMissingContext();
            }
            return this.body;
        }

        public HeaderCollection GetHeaders()
        {
            return headers;
        }

        /// <summary>
        /// A null or zero-length array is stored as null, which GetBody then reports as
        /// EmptyBytes.Value while no context is held.
        /// </summary>
        public void SetBody(byte[] data)
        {
            if (this.context != null)
            {
                Reset();
            }
            if (data == null || data.Length == 0)
            {
                this.body = null;
            }
            else
            {
                this.body = data;
            }
            hasPayload = this.body != null && this.body.Length != 0 && headers.GetOrderedKeys().Count > 0;
        }

        public void SetHeaders(ObjectList3 list)
        {
            if (this.context != null)
            {
                Reset();
            }
            // Replaces all headers, and a null list leaves the collection empty. Each entry is
            // cast to CommandLine2 and added by its command and text.
            headers.Clear();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    CommandLine2 header = (CommandLine2)list[i];
                    headers.Add(header.GetCommand(), header.GetText());
                }
            }
            hasPayload = this.body != null && this.body.Length != 0 && headers.GetOrderedKeys().Count > 0;
        }
    }
}
