/*
 * Counter whose EDI standard is set to 3 when constructed.
 */
namespace DataAccess
{
    internal sealed class LevelThreeLoop : CounterBase
    {
        public LevelThreeLoop(object parent, object context) : base(parent, context)
        {
            SetEdiStandard(3);
        }
    }
}
