using MyException.FW.Classe;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe;

/// <summary>
/// The report data that a cell keeps in its comment.
/// </summary>
public static class CommentaireDonneesHelper
{
    /// <summary>
    /// True when the cell's comment reads as a report's table structure; a comment that does not read gives its error.
    /// </summary>
    public static RetourAvecErreur<bool> GetCommentaireDonneesCache(this IMyRange range)
    {
        var lecture = new CommentaireReader().GetCommentaire(range);
        return lecture.IsOperationReussie ? RetourAvecErreurHelper.Create(lecture.Retour != null) : new RetourAvecErreur<bool>(lecture);
    }
}
