/*
 * Replaces a project's whole dictionary as one undoable step. The constructor snapshots the
 * current entries and the new non-null ones. Do and undo each clear the dictionary and import one
 * of the two lists.
 */
using System.Collections.Generic;
using System.Linq;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal class ModifierDictionnaire : UndoRedoBase
{
    private readonly ProjetDataDC _Projet;
    private readonly IEnumerable<ValeurDictionnaire> _Avant;
    private readonly IEnumerable<ValeurDictionnaire> _Apres;

    public ModifierDictionnaire(ProjetDataDC projet, IEnumerable<ValeurDictionnaire> aAjouter)
    {
        _Projet = projet;
        _Apres = aAjouter.Where(p => p != null).ToList();
        // The snapshot is taken when the action is built, before any do, so undo brings back the
        // dictionary as it was at that moment.
        _Avant = projet.ObjetBinded.Dictionnaire.ToList();
    }

    protected override void InternalDo()
    {
        _Projet.ObjetBinded.Dictionnaire.Clear();
        _Projet.ObjetBinded.ImporterValeursDico(_Apres);
    }

    protected override void InternalUnDo()
    {
        _Projet.ObjetBinded.Dictionnaire.Clear();
        _Projet.ObjetBinded.ImporterValeursDico(_Avant);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationDico;
    }
}
