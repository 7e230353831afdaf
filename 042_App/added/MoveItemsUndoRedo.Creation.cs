using System.Collections.Generic;
using System.Linq;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

internal sealed partial class MoveItemsUndoRedo
{
    /// <summary>Each item's current folder is kept so that the move can be undone.</summary>
    internal MoveItemsUndoRedo(ProjetDataDC projet, IList<IItemProjetVM<ItemProjetBase>> itemProjets, IDossierVM<Dossier> nouveauDossier, PersistanceMySystemClientLectureEcriture persistance)
    {
        _Projet = projet;
        _ItemProjets = itemProjets;
        _NouveauDossier = nouveauDossier;
        _Persistance = persistance;
        _ItemProjetAncienDossier = itemProjets.ToDictionary(item => item, item => item.Parent);
    }
}
