/*
 * Multipart message that passes the base a null first argument and makes its own body parts.
 */
namespace DataAccess
{
    internal sealed class ObjectNode : MultipartMessage
    {
        //Constructor
        public ObjectNode(object dynamicArg) : base(null, dynamicArg)
        {
        }
        protected override internal MimeEntity CreateNewPart()
        {
            // Each call returns a new part that is given this message.
            return new MimeBodyPart(false, (MultipartMessage)this);
        }
    }
}
