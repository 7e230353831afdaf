using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

internal sealed partial class CellRangeWrapper
{
    /// <summary>
    /// Les formats, puis les valeurs (celle d'une formule) ; le commentaire sur demande.
    /// </summary>
    public Task CopierCelluleCommeAsync(IMyRange destination, EnumCopierCellule copie, EnumFormuleCopierCellule formule, EnumComplementCopierCellule complement, bool estCopierCommentaire)
    {
        var cible = ((CellRangeWrapper)destination).range;
        cible.CopyFrom(range, PasteSpecial.Formats | PasteSpecial.NumberFormats);
        cible.Value = range.Value;
        if (estCopierCommentaire && Commentaire != null)
            destination.Commentaire = Commentaire;
        return Task.CompletedTask;
    }
}
