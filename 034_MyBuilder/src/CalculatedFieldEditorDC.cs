/*
 * Edits one calculated field of a model complement. The constructor builds a formula interpreter
 * for the field and adds that interpreter's validation rules to the editor's own rule list. Both
 * undo/redo factories wrap their action in a ComplementUndoRedo together with the complement,
 * project manager and source given at construction.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.Extension;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using System;
using System.Collections.Generic;

internal sealed class CalculatedFieldEditorDC : ChampCalculedBaseDC
	{
		private readonly ChampCalculedVM _champCalculedVM;

		private readonly ComplementModeleVM _complementModeleVM;

		private readonly ManagerProjetBuilderBase _managerProjet;

		private readonly SourceBase _source;

		internal CalculatedFieldEditorDC(Action<Champ> actionChamp, ChampCalculedVM champCalculedVM, bool option, Modele modele, UndoRedoManager undoRedoManager, ComplementModeleVM complementModeleVM, ManagerProjetBuilderBase managerProjet, SourceBase source, ElementsTableur elementsTableur, bool isOptionnel = false)
			: base(champCalculedVM, isOptionnel, undoRedoManager, true)
		{
			_champCalculedVM = champCalculedVM;
			_complementModeleVM = complementModeleVM;
			_managerProjet = managerProjet;
			_source = source;
			_InterpreteurFormuleChampDC = new CalculatedFieldInterpreter(actionChamp, champCalculedVM, _complementModeleVM.ObjetBinded, option, modele, undoRedoManager, elementsTableur, true, modele.GetProjet(), true, true, false);
			// The interpreter must exist before this line, because its rules are copied into the
			// editor's list here; validating the editor then also checks the formula rules.
			base.Regles.AddRange(((ProprieteVueModeleIsValideBase)InterpreteurFormuleChampDC).Regles);
		}

		public override UndoRedoBase CreerUndoRedoPourCreation()
		{
			// Creation is one composite action: the field creation comes first, and the base
			// modification is attached to it as a sub-action.
			CreerChampCalculed creerChampCalculed = new CreerChampCalculed(_complementModeleVM, _champCalculedVM.ObjetBinded);
			creerChampCalculed.AddSousAction(base.CreerUndoRedoPourModification());
			return new ComplementUndoRedo(creerChampCalculed, _complementModeleVM, _managerProjet, _source);
		}

		public override UndoRedoBase CreerUndoRedoPourModification()
		{
			// Modification reuses the base action, wrapped so that it carries the same complement
			// context as creation.
			return new ComplementUndoRedo(base.CreerUndoRedoPourModification(), _complementModeleVM, _managerProjet, _source);
		}
	}
