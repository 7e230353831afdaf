/*
 * Exposes the string token named for hyperlink value replacement, as a compile-time constant.
 */
namespace MyBuilder.Engine;

public static class ConstanteEngine
{
    public const string VALEUR_REMPLACEMENT_HYPERLIEN = "{value}";
}
