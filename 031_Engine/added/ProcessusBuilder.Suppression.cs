using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyException.FW.Classe;
using MyTableur.FW.FW.Classe;

namespace MyBuilder.Engine.Processus;

/// <summary>
/// The deletion of the reports that the workbook's selection holds.
/// </summary>
public sealed partial class ProcessusBuilder
{
    /// <summary>
    /// Each report cell under the selection loses its table, as the structure in its comment sizes it, and then its
    /// comment; a comment whose structure cannot be read is an error and that report stays.
    /// </summary>
    public static RetourAvecListErreur SupprimerReportsSelectionActives(TableurBase tableur)
    {
        var retour = new RetourAvecListErreur();
        var persistance = FabriquePersistanceReport.Fabriquer();
        var lecteur = new CommentaireReader();
        var processus = new ProcessusBuilder();
        foreach (var cellule in tableur.GetRangeSelectionAvanced().SelectMany(r => tableur.GetReportRange(r, lecteur) ?? new()).SelectMany(f => f.Cellules).ToList())
        {
            var structure = new StructureTableau();
            var chargement = persistance.Charger(structure, cellule.Commentaire);
            if (!chargement.IsOperationReussie)
            {
                retour.Erreurs.Add(new RetourAvecErreur(chargement));
                continue;
            }
            processus.CreerTableauDynamique(tableur, cellule, structure);
            cellule.SupprimerCommentaire();
        }
        return retour;
    }
}
