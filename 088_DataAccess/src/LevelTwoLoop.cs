/*
 * Translator whose component type is set to 2 at construction and set again after each base Reset.
 */
namespace DataAccess
{
    internal sealed class LevelTwoLoop : EdiTranslator
    {
        public LevelTwoLoop(object parent, object context) : base(parent, context)
        {
            SetComponentType(2);
        }

        public override void Reset()
        {
            base.Reset();
            SetComponentType(2);
        }
    }
}
