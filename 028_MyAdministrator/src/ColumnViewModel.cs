/*
 * Exposes a CSV column's label and example value read-only to a view, and turns its format into
 * text through FormatageHelper.GetDescription.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.Enumere;
using MyKernel.RUI.VueModele;

internal sealed class ColumnViewModel : VueModeleBase<ColonneCsv>
{
    #region Constructeur
    internal ColumnViewModel(ColonneCsv colonne) : base(colonne)
    {
    }
    #endregion

    public string Libelle => ObjetBinded.Libelle;

    public string Valeur => ObjetBinded.Exemple;

    public string Format => FormatageHelper.GetDescription(ObjetBinded.Format);
}
