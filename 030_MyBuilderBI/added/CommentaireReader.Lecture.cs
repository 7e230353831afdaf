using System.Threading;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe;

/// <summary>
/// The reading of the report comment of the open sheet, called by
/// ReportHelper.RecupererCommentaire.
/// </summary>
public partial class CommentaireReader
{
    /// <summary>
    /// The cell of the sheet's current selection that holds a report comment, as the sheet finds it with this reader;
    /// null when there is none.
    /// </summary>
    public IMyRange LireRangeCommentaire(TableurBase tableur, CancellationTokenSource cancellationToken)
    {
        return tableur.GetCelluleCommentaireEC(this, cancellationToken);
    }
}
