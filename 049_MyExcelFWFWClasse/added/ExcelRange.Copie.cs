using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

internal sealed partial class ExcelRange
{
    /// <summary>
    /// Les formats passent par le collage d'Excel, puis les valeurs (celle d'une formule) ; le commentaire sur demande.
    /// </summary>
    public Task CopierCelluleCommeAsync(IMyRange destination, EnumCopierCellule copie, EnumFormuleCopierCellule formule, EnumComplementCopierCellule complement, bool estCopierCommentaire)
    {
        var cible = ((ExcelRange)destination)._rg;
        _rg.Copy();
        cible.PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone);
        cible.Value = _rg.Value;
        if (estCopierCommentaire && Commentaire != null)
            destination.Commentaire = Commentaire;
        return Task.CompletedTask;
    }
}
