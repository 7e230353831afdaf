/*
 * Decimal-place choices where each implicit value equals its digit count: Zero is 0, and so on up
 * to Trois at 3.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumMasqueDecimale
{
    Zero,
    Un,
    Deux,
    Trois,
}
