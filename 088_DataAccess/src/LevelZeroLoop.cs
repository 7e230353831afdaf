/*
 * Counter whose EDI standard is set to 0 when constructed.
 */
namespace DataAccess
{
    internal sealed class LevelZeroLoop : CounterBase
    {
        public LevelZeroLoop(object parent, object context) : base(parent, context)
        {
            SetEdiStandard(0);
        }
    }
}
