using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Opération Undo-Redo de l'ajout de champ
/// </summary>
/// <typeparam name="T0">Le type du composant</typeparam>
/// <typeparam name="T1">Le type du groupe de champ</typeparam>
/// <typeparam name="T2">La collection dynamique de champ</typeparam>
internal abstract class ChampsGroupeUndoRedo<T0, T1, T2>: UndoRedoBase
    where T0 : class,
        IMyCompositeAvecSetParent<T0, T1, T2>,
        IChampModeleBaseVM<ChampBase>
    where T1 : class, T0,
        ChampGroupeTarget,
        IMyGroupe<T0, T1, T2>
    where T2 : class,
        IList<T0>,
        IReadOnlyList<T0>
{
    protected readonly T1 Groupe;
    protected readonly ConstructionModeleVM ConstructionModele;
    protected readonly int Position;
    private readonly IModeleEtTableDWVM _modeleEtTableDWVM;
    /// <summary>
    /// This is captured at construction so that undo collapses the group only if this operation was
    /// the one that opened it.
    /// </summary>
    private readonly bool _parentGroupeDejaOuvert;
    private readonly IList<T0> _liste;

    /// <summary>
    /// Constructeur de l'opération Undo-Redo
    /// </summary>
    /// <param name="liste">Liste de champ[s] à ajouter</param>
    /// <param name="parentGroupe">Groupe parent des champs</param>
    /// <param name="modeleVM">V.M du modèle pour la définition de formule</param>
    /// <param name="modeleEtTableDWVM">V.M du modèle ou de la table data work pour la définition de formule</param>
    /// <param name="index">La position du champ</param>
    protected ChampsGroupeUndoRedo(IList<T0> liste, T1 parentGroupe, IModeleEtTableDWVM modeleEtTableDWVM, ConstructionModeleVM modeleVM, int index) : base()
    {
        this.ConstructionModele = modeleVM;
        this._modeleEtTableDWVM = modeleEtTableDWVM;
        this.Position = index;
        this.Groupe = parentGroupe;
        // With no parent group, the flag keeps its default of false.
        if (parentGroupe != null) this._parentGroupeDejaOuvert = parentGroupe.IsOuvert;
        this._liste = liste;
    }

    /// <summary>
    /// Retourne une liste des champs
    /// </summary>
    /// <returns>Une liste des champs</returns>
    protected IList<T0> GetChamps()
    {
        return _liste;
    }

    #region Actions
    /// <summary>
    /// Action à exécuter
    /// </summary>
    protected override void InternalDo()
    {
        // A position of -1 means append. Any other position inserts the fields one after another
        // from that point; for example, Position 2 with three fields gives indexes 2, 3 and 4.
        int i = Position;

        foreach (T0 champ in this.GetChamps())
        {
            champ.SetParent(this.Groupe);
            if (this.Groupe == null)
            {
                if (i == -1)
                {
                    this.AjouterChampSansPosition(champ);
                    // The field is added to the model or data work table only when no field with
                    // the same identifier is already there. This way, a redo or a field that is
                    // already present does not create a duplicate.
                    if (this._modeleEtTableDWVM.GetModeleEtTableDW().GetChampByIdentifiant<IChampBase>(champ.ObjetBinded.Identifiant) == null)
                    {
                        this._modeleEtTableDWVM.GetModeleEtTableDW().AjouterChampBase(champ.ObjetBinded, null, -1);
                    }
                }
                else
                {
                    this.AjouterChampALaPosition(i, champ);
                    if (this._modeleEtTableDWVM.GetModeleEtTableDW().GetChampByIdentifiant<IChampBase>(champ.ObjetBinded.Identifiant) == null)
                    {
                        this._modeleEtTableDWVM.GetModeleEtTableDW().AjouterChampBase(champ.ObjetBinded, null, i);
                    }
                }
            }
            else
            {
                if (i == -1)
                {
                    // Inside a group, the bound list and the view model list are updated together,
                    // at the same index.
                    ((ChampGroupe)this.Groupe.ObjetBinded).Liste.Add(champ.ObjetBinded);
                    this.Groupe.Liste.Add(champ);
                }
                else
                {
                    ((ChampGroupe)this.Groupe.ObjetBinded).Liste.Insert(i, champ.ObjetBinded);
                    this.Groupe.Liste.Insert(i, champ);
                }
            }
            if (i != -1) i++;
            if (champ.ObjetBinded is Champ realChamp)
            {
                // Each real Champ sends an Ajout update to the project. Undo sends Suppression for
                // the same field.
                this.ConstructionModele.ItemModeleDataVM.ProjetDataDC.MiseAJourManagerVM.MiseAJourDuModeleParComposant(this.ConstructionModele.ItemModeleDataVM, realChamp, MyKernel.BI.BI.MyEnum.EnumActionDeMiseAJour.Ajout);
            }
        }
        // The group is opened once, after all the fields have been added.
        if (this.Groupe != null && !this._parentGroupeDejaOuvert) this.Groupe.IsOuvert = true;
    }

    /// <summary>
    /// Action complémentaire à exécuter
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // The dirty flag is reset after both do and undo.
        this.ConstructionModele.SetIsDirty(false);
    }

    /// <summary>
    /// Action d'annulation
    /// </summary>
    protected override void InternalUnDo()
    {
        foreach (T0 champ in this.GetChamps())
        {
            // Undo goes through the same list. For each field it removes the view entry, then the
            // model field, then the group entry.
            this.AnnulerAjoutChamp(champ);
            this._modeleEtTableDWVM.GetModeleEtTableDW().RetirerChampBase(champ.ObjetBinded);
            if (this.Groupe != null && !this._parentGroupeDejaOuvert) this.Groupe.IsOuvert = false;
            if (this.Groupe is IMyGroupe<T0, T1, T2> groupe) groupe.Liste.Remove(champ);

            if (champ.ObjetBinded is Champ realChamp)
            {
                this.ConstructionModele.ItemModeleDataVM.ProjetDataDC.MiseAJourManagerVM.MiseAJourDuModeleParComposant(this.ConstructionModele.ItemModeleDataVM, realChamp, MyKernel.BI.BI.MyEnum.EnumActionDeMiseAJour.Suppression);
            }
        }
    }

    /// <summary>
    /// Action complémentaire d'annulation
    /// </summary>
    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        this.ConstructionModele.SetIsDirty(false);
    }
    #endregion

    /// <summary>
    /// Indique si l'opération est utile
    /// </summary>
    /// <returns>True si l'opération est utile sinon false</returns>
    protected override bool InternalIsUtile()
    {
        // An empty list makes the operation not useful.
        return this.GetChamps().Any();
    }

    /// <summary>
    /// Retourne le libellé de l'opération
    /// </summary>
    /// <returns>Le libellé de l'opération</returns>
    public override string GetLibelle()
    {
        // A single field is named in the label; several fields are counted instead.
        if(this.GetChamps().Count == 1) return string.Format(Traduction.rs_AjouterChamp, this.GetChamps().First().Nom);
        return string.Format(Traduction.rs_AjoutDe0Champ, this.GetChamps().Count);

    }

    /// <summary>
    /// Action à exécuter pour ajouter un champ
    /// </summary>
    /// <param name="champ">Champ à ajouter</param>
    protected abstract void AjouterChampSansPosition(T0 champ);

    /// <summary>
    /// Action à exécuter pour ajouter un champ en spécifiant la position d'emplacement
    /// </summary>
    /// <param name="i">La position du champ</param>
    /// <param name="champ">Champ à ajouter</param>
    protected abstract void AjouterChampALaPosition(int i, T0 champ);

    /// <summary>
    /// Action à exécuter pour restaurer la valeur initiale du champ
    /// </summary>
    /// <param name="champ">Champ à restaurer</param>
    protected abstract void AnnulerAjoutChamp(T0 champ);
}
