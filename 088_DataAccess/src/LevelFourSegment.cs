/*
 * Document writer whose EDI standard is set to 4 when constructed.
 */
namespace DataAccess
{
    internal sealed class LevelFourSegment : EdiDocumentWriter
    {
        public LevelFourSegment(object parent, object context) : base(parent, context)
        {
            SetEdiStandard(4);
        }
    }
}
