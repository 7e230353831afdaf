global using static TraductionServeur;
using System.Globalization;
using MyTranslation.FW;

/// <summary>
/// Texts of the server manager's screens named by MyEnumTraduction.
/// </summary>
internal enum MyEnumTraduction
{
    CheminDestinationNonSpecifier,
    MessageDuree,
    MessageNombreAppel,
    MessageObjetConstruitGC,
    MessageObjetLibereGC,
    MessageObjetNonLibereGC,
    MessageObjetVoirMessage
}

internal static class TraductionServeur
{
    /// <summary>
    /// The text read under the value's name, like the other enum translations.
    /// </summary>
    internal static string UnionTraduction(MyEnumTraduction texte) => Traduction.GetRessource("rs_" + texte, CultureInfo.CurrentUICulture);
}
