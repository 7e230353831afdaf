/*
 * Backs the dialog for a calculated field. A private constructor builds the formula interpreter
 * and takes over its validation rules, while the two internal constructors pick edit mode or
 * creation mode. Only the creation-mode constructor stores the group, configuration, level and
 * selector that CreerUndoRedoPourCreation passes to the creation undo step; in edit mode they stay
 * null or zero. OkExecute runs the base confirmation first, then selects the field when it was
 * just created.
 */
using System;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class CalculatedFieldDC : ChampCalculedBaseDC
{
    private readonly ChampLocalVM _ChampLocalVM;
    private readonly Modele _Modele;
    private readonly ChampGroupeLocalVM _ChampGroupeLocalVM;
    private readonly ConfigurationFichierBaseVM _ConfigurationFichierBaseVM;
    private readonly int _Niveau;
    private readonly ISelecteur _Selecteur;

    private CalculatedFieldDC(bool isModeCreation, Action<Champ> action, ChampLocalVM champVM, Modele modele, ElementsTableur elementsTableur)
    : base(champVM, isModeCreation, null, false)
    {
        _ChampLocalVM = champVM;
        _Modele = modele;

        _InterpreteurFormuleChampDC = new ValueViewerFormulaInterpreter(action, champVM, modele, elementsTableur, modele.GetProjet());
        // The interpreter is assigned on the line above, so its rules can be appended to this
        // context's Regles here.
        Regles.AddRange(InterpreteurFormuleChampDC.Regles);
    }

    internal CalculatedFieldDC(Action<Champ> action, ChampLocalVM champVM, Modele modele, ElementsTableur elementsTableur)
    : this(false, action, champVM, modele, elementsTableur)
    {
    }
    
    /// <summary>
    /// Creation mode: the extra arguments are kept only to build the creation undo step.
    /// </summary>
    internal CalculatedFieldDC(Action<Champ> action, ChampLocalVM champVM, Modele modele, ElementsTableur elementsTableur, ISelecteur selecteur, ChampGroupeLocalVM champGroupeLocalVM, ConfigurationFichierBaseVM configurationFichierBaseVM, int niveau)
    : this(true, action, champVM, modele, elementsTableur)
    {
        _ChampGroupeLocalVM = champGroupeLocalVM;
        _ConfigurationFichierBaseVM = configurationFichierBaseVM;
        _Niveau = niveau;
        _Selecteur = selecteur;
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        ChampCreationUndoRedo undo = new ChampCreationUndoRedo(_ChampGroupeLocalVM, null, _ConfigurationFichierBaseVM, _Niveau, ChampVM.ObjetBinded, _Modele, _Selecteur, _ChampLocalVM);
        // The field's modification step is nested as a sub-action, so one undo entry covers both
        // creating and editing.
        undo.AddSousAction(CreerUndoRedoPourModification());
        return undo;
    }

    protected override void OkExecute()
    {
        base.OkExecute();

        if (_IsModeCreation)
        {
            _ChampLocalVM.IsSelected = true;
        }
    }
}
