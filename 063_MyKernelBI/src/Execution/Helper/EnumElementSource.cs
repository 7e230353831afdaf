/*
 * Where an element comes from: itself, a source field, or a formula.
 */
namespace MyKernel.BI.Execution.Helper
{
    public enum EnumElementSource
    {
        LuiMeme,
        ChampSource,
        Formule
    }
}
