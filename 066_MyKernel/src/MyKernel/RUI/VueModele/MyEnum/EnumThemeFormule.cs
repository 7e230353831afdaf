namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumThemeFormule
{
    /// <summary>
    /// Toutes is 0 and the default. The themes run from Texte at 1 to Geographie at 14.
    /// </summary>
    Toutes,
    Texte,
    Mathematiques,
    Date,
    Heure,
    Logique,
    Variable,
    Divers,
    Sql,
    Excel,
    Attribut,
    Zones,
    ZonesDuClasseur,
    Correspondances,
    Geographie,
    /// <summary>
    /// The functions that look a value up in another model's rows.
    /// </summary>
    Recherche,
}
