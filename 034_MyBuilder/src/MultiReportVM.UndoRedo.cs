using MyKernel.RUI.UndoRedo;
using MyBuilder.BI.BI.Classe;
using System;
using System.Linq;
using System.Collections.Generic;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.Container;

/// <summary>
/// Représente la régénération des liaisons d'un multi report
/// </summary>
internal sealed class RegenerateLiaisonsAction : UndoRedoBase
{
    /// <summary>
    /// Liaison
    /// </summary>
    private readonly MultiReportDC multiReportDC;

    /// <summary>
    /// Représente la collection des liaisons modifiée
    /// </summary>
    private readonly MyObservableLiaisonCollection liaisons;

    /// <summary>
    /// Représente les nouvelles liaison apres la modification
    /// </summary>
    private readonly List<LiaisonVM> nouvelleLiaison;

    /// <summary>
    /// Représente les liaisons en cours avant la modification
    /// </summary>
    private readonly List<LiaisonVM> liaisonsEnCours;

    /// <summary>
    /// Représente le ComplementModele
    /// </summary>
    private readonly ComplementModele complementModele;

    /// <summary>
    /// Définit si la sous action reste à ajouter
    /// </summary>
    private bool premiereExecution;

    /// <summary>
    /// Constructeur
    /// </summary>
    public RegenerateLiaisonsAction(MultiReportDC multiReportDC, MyObservableLiaisonCollection liaisonObservableCollection,List<LiaisonVM> listLiaisonRecues ,ComplementModele complementModele)
    {
        this.multiReportDC = multiReportDC;
        this.liaisons = liaisonObservableCollection;
        this.nouvelleLiaison = listLiaisonRecues;
        // The current links are copied into a new list before anything changes, so Undo can
        // restore them after the collection is cleared.
        this.liaisonsEnCours = liaisonObservableCollection.ToList();
        this.complementModele = complementModele;
        this.premiereExecution = true;
    }

    /// <summary>
    /// Appelée pour faire l'action
    /// </summary>
    protected override void InternalDo()
    {
        this.liaisons.Clear();
        foreach (LiaisonVM liaison in this.nouvelleLiaison) this.liaisons.Add(liaison);
        foreach (LiaisonVM liaison in this.liaisons)
        {
            MyKernel.BI.BI.Classe.Champ champ = liaison.ObjetBinded.GetChamp();
            // Fields with no identifier get a generated one, built from a prefix plus the field
            // name, so every restored link ends up with an identifier.
            if (string.IsNullOrEmpty(champ.Identifiant))
            {
                MyKernel.BI.BI.Helper.GenerateurIdentifiant.GenererEtModifierId<MyKernel.BI.BI.Interface.IChampBase>(this.complementModele.Modele, champ, true, ResourceStrings.GetString(-1113804650) + champ.Nom, true, null);
            }
        }

        // The rename rules are checked on every link of the multi report, not only on the
        // regenerated links, because their names can clash with one another.
        foreach (LiaisonVM liaison in this.multiReportDC.Liaisons)
        {
            liaison.renameRule.Verifier();
        }

        // The sub-fields action is registered only on the first Do. A redo then replays the
        // existing sub-action instead of adding a duplicate.
        if (this.premiereExecution)
        {
            this.AddSousAction(new SubReportFieldsAction(this.multiReportDC, this.nouvelleLiaison));
            this.premiereExecution = false;
        }
    }

    /// <summary>
    /// Appelée pour un défaire
    /// </summary>
    protected override void InternalUnDo()
    {
        this.liaisons.Clear();
        foreach (LiaisonVM liaison in this.liaisonsEnCours) this.liaisons.Add(liaison);
        foreach (LiaisonVM liaison in this.multiReportDC.Liaisons)
        {
            liaison.renameRule.Verifier();
        }
    }

    /// <summary>
    /// Est appelée pour savoir si l'action est utile ou non
    /// </summary>
    /// <returns></returns>
    protected override Boolean InternalIsUtile()
    {
        // Always counted as useful, even if the new links equal the old ones.
        return true;
    }

    /// <summary>
    /// Représente le libelle de l'action
    /// </summary>
    /// <returns></returns>
    public override String GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_RegenerationDesLiaisons;
    }
}
