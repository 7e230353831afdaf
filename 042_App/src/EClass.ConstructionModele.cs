/*
 * Builds destination fields for a file-based model during model construction, and supplies the
 * zoom execution used for that file model. CreerChamp loads the file's preloaded data table
 * through the requeteur once and caches it in _Data, so later fields reuse the same rows when
 * their type and settings are generated. GetExecutionZoomBase opens a source file manager for the
 * project and model and wraps it in a file zoom execution, returning any failure as an error
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyDatabase.Interface.Connecteur;
using MyDatabase.Interface.Executeur;
using MyDatabase.Interface.Factory;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Service.Loader;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Validation;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

internal sealed partial class FileModelConstructionVM : ConstructionModeleVM
{
    /// <summary>
    /// Preloaded file rows, cached after the first successful load; they stay null if loading
    /// fails, so the next CreerChamp call tries again.
    /// </summary>
    private IEnumerable<IEnumerable<object>>? _Data = null;
    public FileModelConstructionVM(ItemModeleDataVM itemModeleVM, Modele modele, ProjetDataDC projetDataDC, UndoRedoManager undoRedoManager) : base(itemModeleVM, modele, projetDataDC, undoRedoManager)
    {
    }
    protected override Champ CreerChamp(string? numero, string nom, string nomSql, ChampTableVM champTableVmBase, bool reserveTableSystem)
    {
        Champ source = champTableVmBase.ObjetBinded;
        ModeleFichier modeleFichier = (ModeleFichier)ObjetBinded;
        if (_Data == null)
        {
            using RetourAvecErreurDisposable<RequeteurClientBase> requeteur = Requeteur;
            // The requeteur is disposed at the end of this block; a failed load shows the error
            // and leaves _Data null.
            if (requeteur.IsOperationReussie)
            {
                var retour = requeteur.Retour.GetTableauDonneePrecharged();
                if (retour.IsOperationReussie)
                {
                    _Data = retour.Retour;
                }
                else
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                }
            }
        }
        // When no data could be loaded, an empty row list is passed so that generation still
        // produces a field.
        Champ champDestination = RequeteurClientBase.GenererChampDestination(source, modeleFichier, _Data ?? new List<List<object>>(), ObtenirOptionsGeneration());
        GenerateurIdentifiant.ModifierId<IChampBase>((IGenerateurIdentifiant<IChampBase>)ObjetBinded, champDestination, numero, false);
        champDestination.NomSQL = nom;
        champDestination.Nom = nomSql;
        // The source field is linked only when the generated type matches its type.
        if (champDestination.Type == source.Type)
        {
            champDestination.ChampSource = source;
        }
        return champDestination;
    }
    protected override RetourAvecErreurDisposable<MyKernel.BI.Moteur.Classe.Zoom.ExecutionZoomBase> GetExecutionZoomBase()
    {
        var modeleFichierSource = GestionnaireFichierSource.Creer((Projet)((ProjetDataDC)_ProjetDataDC).ObjetBinded, (ModeleFichier)ObjetBinded);
        // On failure the error message and detail are passed on with a null zoom execution.
        if (!modeleFichierSource.IsOperationReussie)
        {
            return new RetourAvecErreurDisposable<MyKernel.BI.Moteur.Classe.Zoom.ExecutionZoomBase>(null, modeleFichierSource.IsOperationReussie, modeleFichierSource.MessageErreur, modeleFichierSource.DetailErreur);
        }
        return new RetourAvecErreurDisposable<MyKernel.BI.Moteur.Classe.Zoom.ExecutionZoomBase>(new MyKernel.BI.Moteur.Classe.Zoom.ExecutionZoomFichier(modeleFichierSource.Retour));
    }
}
