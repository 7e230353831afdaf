using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// Undo Redo permettant de changer le nom d'un élément.
/// </summary>
internal sealed partial class NameChangeAction : UpdatableValueAction<string>
{
    /// <summary>
    /// Champs destination concernés.
    /// </summary>
    private readonly System.Collections.Generic.List<MyData.RUI.VueModele.ChampDestinationVM> _ChampsDestination = new System.Collections.Generic.List<MyData.RUI.VueModele.ChampDestinationVM>();

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="champ">Champ a modifier.</param>
    /// <param name="ancienneValeur">Ancienne valeur du champ.</param>
    /// <param name="nouvelleValeur">Nouvelle valeur du champ.</param>
    /// <param name="libelle">Libellé.</param>
    /// <param name="constructionModeleVM">ConstructionModeleVm associé.</param>
    /// <param name="isRedoAutomatiquement">True si le redo du undo doit etre appelé immédiatement, false sinon.</param>
    public NameChangeAction(MyData.RUI.VueModele.IChampModeleVM champ, string ancienneValeur, string nouvelleValeur, string libelle, MyData.RUI.VueModele.ConstructionModeleVM constructionModeleVM, bool isRedoAutomatiquement)
        : base(champ, ancienneValeur, nouvelleValeur, libelle, constructionModeleVM)
    {
        // When the redo flag is set, the rename is applied as soon as the action is built.
        this.GestionDW(isRedoAutomatiquement, true);
    }

    /// <summary>
    /// Effectue l'opération.
    /// </summary>
    protected override void InternalDo()
    {
        // The helper is called with the value being replaced before the base applies the new name.
        this.RetenirChampsDestination(this._OldValue);

        // The base applies the new value only after that helper call, so the order of the two
        // steps matters.
        base.InternalDo();
    }

    /// <summary>
    /// Traitement après le do.
    /// </summary>
    protected override void InternalPostDo()
    {
        // The helper runs again with no argument once the rename is done, before the base
        // post-processing.
        this.ActualiserChampsDestination();

        base.InternalPostDo();
    }

    /// <summary>
    /// Annule l'opération.
    /// </summary>
    protected override void InternalUnDo()
    {
        // Undo mirrors Do: the helper receives the name being removed before the base restores the
        // old one.
        this.RetenirChampsDestination(this._NewValue);

        base.InternalUnDo();
    }

    /// <summary>
    /// Traitement après l'undo.
    /// </summary>
    protected override void InternalPostUnDo()
    {
        // Same post-processing as after Do, so both directions end in the same state.
        this.ActualiserChampsDestination();

        base.InternalPostUnDo();
    }

    /// <summary>
    /// Change le nom du champ.
    /// </summary>
    /// <param name="propriete">Propriete a serialiser.</param>
    protected override void SetPropriete(string propriete)
    {
        ((MyKernel.BI.BI.Interface.INomModifiable)this._Champ).Nom = propriete;
    }

    /// <summary>
    /// Retourne le nom du champ
    /// </summary>
    protected override string GetPropriete()
    {
        // The name is read from the live element, so it reflects any rename made outside this
        // action.
        return ((MyKernel.BI.BI.Interface.INomModifiable)this._Champ).Nom;
    }

    /// <summary>
    /// Fabrique un nouvel undo redo similaire a cette instance
    /// Ce nouvel undo redo représente le changement de configuration réelle du champ à l'instant T.
    /// </summary>
    /// <param name="champ">Champ.</param>
    /// <param name="ancienneValeur">Ancienne valeur.</param>
    /// <param name="nouvelleValeur">Nouvelle valeur.</param>
    /// <param name="libelle">Libellé</param>
    /// <param name="constructionModeleVM">ConstructionModeleVm associé.</param>
    /// <param name="isRedoAutomatiquement">True si le redo du undo doit etre appelé immédiatement, false sinon.</param>
    protected override MyData.RUI.UndoRedo.ModifierProprieteChampBase<string> GetActionModifierProprieteChampData(MyData.RUI.VueModele.IChampModeleVM champ, string ancienneValeur, string nouvelleValeur, string libelle, MyData.RUI.VueModele.ConstructionModeleVM constructionModeleVM, bool isRedoAutomatiquement)
    {
        // Unlike the sort action, the rebuilt rename keeps the caller's redo flag.
        return new NameChangeAction(champ, ancienneValeur, nouvelleValeur, libelle, constructionModeleVM, isRedoAutomatiquement);
    }
}
