/*
 * Translator whose component type is set to 3 at construction and set again after each base Reset.
 */
namespace DataAccess
{
    internal sealed class LevelThreeLoopTrailer : EdiTranslator
    {
        public LevelThreeLoopTrailer(object parent, object context) : base(parent, context)
        {
            SetComponentType(3);
        }

        public override void Reset()
        {
            base.Reset();
            SetComponentType(3);
        }
    }
}
