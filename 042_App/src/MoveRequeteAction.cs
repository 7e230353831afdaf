using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Undo/redo relatif à une modification de l'ordre d'une requête
/// </summary>
internal sealed class MoveRequeteAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    /// <summary>
    /// Vue Model de construction du modèle
    /// </summary>
    private readonly MyData.RUI.VueModele.ConstructionModeleVM _ConstructionModeleVM;

    /// <summary>
    /// Requête
    /// </summary>
    private readonly MyData.RUI.VueModele.RequeteVM _RequeteVM;

    /// <summary>
    /// Ancien index
    /// </summary>
    private readonly int _AncienIndex;

    /// <summary>
    /// Nouvel index
    /// </summary>
    private readonly int _NouvelIndex;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="constructionModelVM">Vue Model de construction du modèle</param>
    /// <param name="requeteVM">Requête</param>
    /// <param name="ancienIndex">Ancien index</param>
    /// <param name="nouvelIndex">Nouvel index</param>
    public MoveRequeteAction(MyData.RUI.VueModele.ConstructionModeleVM constructionModelVM, MyData.RUI.VueModele.RequeteVM requeteVM, int ancienIndex, int nouvelIndex)
    {
        // The indexes are taken as given, and undo moves from the new index back to the old one.
        // They must stay valid for the query list while this action sits in the history.
        this._ConstructionModeleVM = constructionModelVM;
        this._RequeteVM = requeteVM;
        this._AncienIndex = ancienIndex;
        this._NouvelIndex = nouvelIndex;
    }

    /// <summary>
    /// Effectue l'opération
    /// </summary>
    protected override void InternalDo()
    {
        ((System.Collections.ObjectModel.ObservableCollection<MyData.RUI.VueModele.RequeteVM>)this._ConstructionModeleVM.Requetes).Move(this._AncienIndex, this._NouvelIndex);
    }

    /// <summary>
    /// Annule l'opération
    /// </summary>
    protected override void InternalUnDo()
    {
        ((System.Collections.ObjectModel.ObservableCollection<MyData.RUI.VueModele.RequeteVM>)this._ConstructionModeleVM.Requetes).Move(this._NouvelIndex, this._AncienIndex);
    }

    /// <summary>
    /// Indique si cet undo/redo est utile.
    /// </summary>
    /// <returns>True si utile, false sinon.</returns>
    protected override bool InternalIsUtile()
    {
        // Always kept, even when both indexes are equal.
        return true;
    }

    /// <summary>
    /// Renvoi la description du undo redo
    /// </summary>
    /// <returns>Description</returns>
    public override string GetLibelle()
    {
        return string.Format(MyTranslation.FW.Traduction.rs_DeplacerRequeteX, (object)this._RequeteVM.Nom);
    }
}
