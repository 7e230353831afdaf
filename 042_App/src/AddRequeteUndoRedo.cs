/*
 * Undoable command that adds a query view model to the model under construction. Do marks the
 * model modified, appends the query and selects it; Undo marks the model modified and removes the
 * query. Both directions then re-run the query indexing and error tests so their results follow
 * the current query list.
 */
using System;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class AddRequeteUndoRedo : UndoRedoBase
{
    private readonly ConstructionModeleVM _Constructeur;
    private readonly RequeteVM _Requete;

    public AddRequeteUndoRedo(ConstructionModeleVM constructeur, RequeteVM requete)
    {
        _Constructeur = constructeur;
        _Requete = requete;
    }

    protected override void InternalDo()
    {
        _Constructeur.ItemModeleDataVM.IsModified = true;
        _Constructeur.Requetes.Add(_Requete);
        _Requete.IsSelected = true;
        _Constructeur.TestIndexationRequetes();
        _Constructeur.TestErreursRequetes();
    }

    protected override void InternalUnDo()
    {
        _Constructeur.ItemModeleDataVM.IsModified = true;
        _Constructeur.Requetes.Remove(_Requete);
        _Constructeur.TestIndexationRequetes();
        _Constructeur.TestErreursRequetes();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return String.Format(Traduction.rs_AjoutDeLaRequeteX, _Requete.Nom);
    }
}
