/*
 * Counter whose EDI standard is set to 4 when constructed.
 */
namespace DataAccess
{
    internal sealed class LevelFourLoop : CounterBase
    {
        public LevelFourLoop(object parent, object context) : base(parent, context)
        {
            SetEdiStandard(4);
        }
    }
}
