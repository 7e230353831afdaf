using System.Collections.Generic;

using MyData.RUI.VueModele;
using GalroVik.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Classe Regroupant l'ensemble des actions d'un déplacement de champs.
/// </summary>
internal sealed partial class MoveChampsAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    /// <summary>
    /// Liste des champs à déplacer.
    /// </summary>
    private readonly System.Collections.Generic.IList<MyData.RUI.VueModele.ChampBaseTableBaseVM> _Champs;

    /// <summary>
    /// Vue model de la table concernée.
    /// </summary>
    private readonly MyData.RUI.VueModele.TableVM _TableVM;

    /// <summary>
    /// Map qui associe un champ a son parent et a son index avant déplacement.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<MyData.RUI.VueModele.ChampBaseTableBaseVM, System.Tuple<MyData.RUI.VueModele.ChampGroupeTableVM, int>> _PositionsInitiales;

    /// <summary>
    /// Map qui associe un champ a son parent et son index apres déplacement.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<MyData.RUI.VueModele.ChampBaseTableBaseVM, System.Tuple<MyData.RUI.VueModele.ChampGroupeTableVM, int>> _PositionsFinales;

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="champs">Champs à déplacer.</param>
    /// <param name="tableVM">Vue model de la table concernée.</param>
    /// <param name="groupeDestination">Groupe destination.</param>
    /// <param name="index">Index destination.</param>
    /// <param name="isIndexDefinitif">True si l'index est à utiliser tel quel, false s'il doit être recalculé.</param>
    internal MoveChampsAction(System.Collections.Generic.IList<MyData.RUI.VueModele.ChampBaseTableBaseVM> champs, MyData.RUI.VueModele.TableVM tableVM, MyData.RUI.VueModele.ChampGroupeTableVM groupeDestination, int index, bool isIndexDefinitif)
    {
        // The fields are ordered by a key and then reversed, so the highest key is handled first.
        // Inserting each field at the same destination index then leaves them in ascending order
        // at that spot.
        this._TableVM = tableVM;
        this._Champs = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Reverse(System.Linq.Enumerable.OrderBy<MyData.RUI.VueModele.ChampBaseTableBaseVM, int>(champs, this.TrouverPositionsChamp)));
        this._PositionsInitiales = new System.Collections.Generic.Dictionary<MyData.RUI.VueModele.ChampBaseTableBaseVM, System.Tuple<MyData.RUI.VueModele.ChampGroupeTableVM, int>>();
        this._PositionsFinales = new System.Collections.Generic.Dictionary<MyData.RUI.VueModele.ChampBaseTableBaseVM, System.Tuple<MyData.RUI.VueModele.ChampGroupeTableVM, int>>();

        // When the index is not final, it is recomputed against the destination group before any
        // field is removed.
        int indexDestination;
        if (isIndexDefinitif)
        {
            indexDestination = index;
        }
        else
        {
            indexDestination = this.TrouverPositionsChamp(groupeDestination, index);
        }

        foreach (var champ in this._Champs)
        {
            // Each field's starting parent and index are recorded before anything moves, so undo
            // can put it back.
            this._PositionsInitiales.Add(champ, System.Tuple.Create(champ.Parent, this.TrouverPositionsChamp(champ)));
            // Every field gets the same destination index, which relies on the reversed order
            // above to keep them in sequence.
            this._PositionsFinales.Add(champ, System.Tuple.Create(groupeDestination, indexDestination));
        }
    }

    /// <summary>
    /// Suppression des éléments de leurs listes sources (groupe parent ou table)
    /// </summary>
    protected override void InternalDo()
    {
        // All fields are removed from the view collection and from the data model before any is
        // inserted, so the destination indexes refer to lists that no longer hold the moved
        // fields.
        foreach (var champ in this._Champs)
        {
            // Retrait du parent temporaire.
            (champ.Parent == null ? (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)this._TableVM.Champs : (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)champ.Parent.Liste).Remove(champ);
            this._TableVM.GetModeleEtTableDW().RetirerChampBase(((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.ChampBase>)champ).ObjetBinded);
        }

        // Ajout à la destination finale.
        foreach (var champ in this._Champs)
        {
            // A null parent stands for the table root, both in the view collection and in the
            // model call below.
            var tuple = this._PositionsFinales[champ];

            // Ajout dans le parent destination.
            (tuple.Item1 == null ? (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)this._TableVM.Champs : (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)tuple.Item1.Liste).Insert(tuple.Item2, champ);
            this._TableVM.GetModeleEtTableDW().AjouterChampBase(((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.ChampBase>)champ).ObjetBinded, tuple.Item1?.ObjetBinded, tuple.Item2);
            // The parent is updated only after the insertion, so the next Undo removes the field
            // from its new parent.
            champ.SetParent(tuple.Item1);
            champ.IsSelected = true;
        }
    }

    /// <summary>
    /// Restauration du contexte initial avant Do
    /// </summary>
    protected override void InternalUnDo()
    {
        // Undo first removes each field from the parent the Do set, in the same reversed order.
        foreach (var champ in this._Champs)
        {
            // Retrait du parent obtenu dans le do precedent.
            var pred = champ.Parent == null ? (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)this._TableVM.Champs : (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)champ.Parent.Liste;
            pred.Remove(champ);
            this._TableVM.GetModeleEtTableDW().RetirerChampBase(((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.ChampBase>)champ).ObjetBinded);
        }

        // The original positions are put back in ascending order of saved index, so each saved
        // index is valid when its field is reinserted.
        foreach (var champ in System.Linq.Enumerable.OrderBy(this._Champs, c => this._PositionsInitiales[c].Item2))
        {
            var tuple = this._PositionsInitiales[champ];

            // Ajout dans le parent destination.
            (tuple.Item1 == null ? (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)this._TableVM.Champs : (System.Collections.ObjectModel.Collection<MyData.RUI.VueModele.ChampBaseTableBaseVM>)tuple.Item1.Liste).Insert(tuple.Item2, champ);
            this._TableVM.GetModeleEtTableDW().AjouterChampBase(((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.ChampBase>)champ).ObjetBinded, tuple.Item1?.ObjetBinded, tuple.Item2);
            champ.SetParent(tuple.Item1);
            champ.IsSelected = true;
        }
    }

    /// <summary>
    /// Vérification de l'utilité
    /// Déplacer les champs est toujours une opération utile
    /// </summary>
    /// <returns>True si l'opération est utile, false sinon</returns>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <summary>
    /// Description associée à l'opération
    /// </summary>
    /// <returns>La description</returns>
    public override string GetLibelle()
    {
        // Any count other than one, including zero, uses the generic label for a list of fields.
        if (this._PositionsInitiales.Count != 1)
        {
            return MyTranslation.FW.Traduction.rs_DeplacementDUneListeDeChamps;
        }

        var champ = System.Linq.Enumerable.First<System.Collections.Generic.KeyValuePair<MyData.RUI.VueModele.ChampBaseTableBaseVM, System.Tuple<MyData.RUI.VueModele.ChampGroupeTableVM, int>>>(this._PositionsInitiales).Key;

        // A field gets the field wording; any other item, such as a group, gets the group wording.
        return champ is MyData.RUI.VueModele.IChampModeleVM ? string.Format(MyTranslation.FW.Traduction.rs_DeplacerChamp, (object)champ.Nom) : string.Format(MyTranslation.FW.Traduction.rs_DeplacerGroupe, (object)champ.Nom);
    }
}
