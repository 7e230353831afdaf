/*
 * Chart axis scale mode, from Auto (0) and AfficherZero (1) to Personnalised (2).
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumEchelleAxeGraphique : int
{
    Auto,
    AfficherZero,
    Personnalised
}
