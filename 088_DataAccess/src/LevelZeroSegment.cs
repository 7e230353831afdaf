/*
 * Document writer whose EDI standard is set to 0 when constructed.
 */
namespace DataAccess
{
    internal sealed class LevelZeroSegment : EdiDocumentWriter
    {
        public LevelZeroSegment(object parent, object context) : base(parent, context)
        {
            SetEdiStandard(0);
        }
    }
}
