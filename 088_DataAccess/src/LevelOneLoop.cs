/*
 * Translator whose component type is set to 1 at construction and set again after each base Reset.
 */
namespace DataAccess
{
    internal sealed class LevelOneLoop : EdiTranslator
    {
        public LevelOneLoop(object parent, object context) : base(parent, context)
        {
            SetComponentType(1);
        }

        public override void Reset()
        {
            base.Reset();
            SetComponentType(1);
        }
    }
}
