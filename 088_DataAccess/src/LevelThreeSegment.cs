/*
 * Document writer whose EDI standard is set to 3 when constructed.
 */
namespace DataAccess
{
    internal sealed class LevelThreeSegment : EdiDocumentWriter
    {
        public LevelThreeSegment(object parent, object context) : base(parent, context)
        {
            SetEdiStandard(3);
        }
    }
}
