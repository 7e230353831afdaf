/*
 * Manages the list of ETL programs of a data project in a dialog, letting the user add, rename,
 * delete and reschedule programs while recording each change as an undo step. The base class
 * builds the program view models through GetProgrammeETL, and they share this object's source,
 * pending undo list, undo manager and project. Changes stay in memory until SaveEtls writes every
 * program flagged as pending, along with its schedule. OK wraps the collected undo steps into one
 * undoable action before closing, while Cancel closes without recording anything. When the project
 * finishes loading its models, the program list is rebuilt and each program's scheduling state is
 * initialised.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.Persistance;
using MyKernel.BI.Persistance.Classe;
using MyCore.FW.Helper;
using System.ServiceModel;
using IxbeRix.RUI.VueModele.Action;
using IxbeRix.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyTranslation.FW;
using System.Windows.Threading;
using IxbeRix.RUI.Commun;
using IxbeRix.RUI.VueModele.Chargeur;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Correspondance;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;

namespace MyData.RUI.VueModele
{
/// <summary>
/// WCF callbacks on this object are not posted to the captured synchronization context, so UI work
/// reached from them goes through the application dispatcher.
/// </summary>
[CallbackBehavior(UseSynchronizationContext = false)]
public sealed class GestionETLVM : GestionEtlBaseVM<ProgrammeEtlVM>, IGestionProgrammeVM, ISpinner
{
	//------------------------
	// public
	//------------------------
	public GestionETLVM(ProjetDataDC projet, SourceProjetClient source, UndoRedoManager undoRedoManager): base(projet.ObjetBinded, source, true)
	{
		ActiveProject = projet;
		this.undoRedoManager = undoRedoManager;
		LastUndoRedoBaseS = new List<UndoRedoBase>();

		// The flag is still false here, so the list is always built once at construction.
		if (!inHandlerChargerS)
		{
			OnChargerS();
		}
		// The method group binds to the (object, EventArgs) overload, which rebuilds the list and
		// then initialises each program's scheduling state on the dispatcher.
		ActiveProject.OnModelesLoadingEnded += OnChargerS;
	}

	public ProjetDataDC ActiveProject { get; set; }
	
	
	//------------------------
	// private
	//------------------------

	private readonly UndoRedoManager undoRedoManager;
	/// <summary>
	/// Undo steps gathered while the dialog is open; OnOk hands the whole list to one
	/// EtlModificationUndoRedo.
	/// </summary>
	private readonly List<UndoRedoBase> LastUndoRedoBaseS;
	/// <summary>
	/// Set only while OnChargerS() runs, so a load-ended notification raised during the rebuild is
	/// ignored.
	/// </summary>
	private bool inHandlerChargerS;

	private ICommand _AjouterETLCommand;
	private ICommand _SupprimerCommand;
	private ICommand _RenommerCommand;
	private ICommand _OkCommand;
	private ICommand _AnnulerCommand;

	
	/// <summary>
	/// Property names are resolved once from lambdas so the change notifications below match the
	/// real members.
	/// </summary>
	private static readonly string inPropertyNameEtlS = ReflexionHelper<GestionETLVM>.GetNomMembreAvecAjout(x => x.Programmations);
	private static readonly string inPropertyNameSelectedEtl = ReflexionHelper<GestionETLVM>.GetNomMembreAvecAjout(x => x.SelectedProgrammation);
	private static readonly string inPropertyNameIsChargementEnCours = ReflexionHelper<GestionETLVM>.GetNomMembreAvecAjout(x => x.IsChargementEnCours);
	private static readonly string inPropertyNameLibelleChargementEnCours = ReflexionHelper<GestionETLVM>.GetNomMembreAvecAjout(x => x.LibelleChargementEnCours);

	
	
	private void OnChargerS(object sender, EventArgs e)
	{
		if (!inHandlerChargerS)
		{
			// Send is the highest dispatcher priority, so initialisation runs ahead of other
			// queued UI work.
			MyAppDispatcherHelper.Invoquer(InitialiserProgrammations, DispatcherPriority.Send);
		}
	}
	
	
	private void OnChargerS()
	{
		inHandlerChargerS = true;

		base.InitialiserETLs();
		
		OnPropertyChanged(inPropertyNameEtlS);

		inHandlerChargerS = false;
	}	
	
	
	protected override ProgrammeEtlVM GetProgrammeETL(ProgrammeEtl program)
	{
		return new ProgrammeEtlVM(program , this, _Source, LastUndoRedoBaseS, undoRedoManager, ActiveProject);
	}

	
	public IObservableCollection Programmations => _ETLs;
	
	
	public IProgrammationVM SelectedProgrammation 
	{
		get => SelectedETL;
		set
		{
			// The cast fails for any IProgrammationVM that is not a ProgrammeEtlVM; null passes
			// through and clears the selection.
			SelectedETL = (ProgrammeEtlVM) value;
			OnPropertyChanged(inPropertyNameSelectedEtl);
		}
	}

	public ICommand AjouterETLCommand
    {
        get
        {
            return _AjouterETLCommand ?? (_AjouterETLCommand = new DelegateCommand(this.OnAjouterETL));
        }
    }
    private void OnAjouterETL()
    {
        // The suggested name is built from the existing program names so it starts out free.
        string nomSuggere = NomHelper.NouveauNom(this._ETLs.Select(elt => elt.ObjetBinded.Nom), Traduction.rs_ETL, false, false, 1) ;
        string newName = CreateNewName(nomSuggere);
        
        if (!string.IsNullOrEmpty(newName))
        {
            ProgrammeEtlVM eTLvm = new ProgrammeEtlVM(new ProgrammeEtl(newName) , this, _Source, LastUndoRedoBaseS, undoRedoManager, ActiveProject);
            // Marked pending so SaveEtls persists the new program even if the user edits nothing
            // else.
            eTLvm.SetPendingChanges(true);
            
           _ETLs.Add(eTLvm);
           // The undo step is recorded only after the program is in the list, and only when a name
           // was accepted.
           LastUndoRedoBaseS.Add(new AddEtlProgramUndo(_Projet, eTLvm.ObjetBinded));
           SelectedProgrammation = eTLvm;
        }
    }

    private string CreateNewName(string defaultValue)
    {
        string choose;
        // Keeps prompting while the chosen name is already used, so a duplicate never reaches the
        // list; cancelling returns null and nothing is added.
        do
        {
            if (!Prompt.ShowInputDialog(Traduction.rs_NomDeETL, Traduction.rs_Programmation, defaultValue, out choose))
            {
                return null ;
            }
        } while (_ETLs.HasByNom(choose, (ProgrammeEtlVM y) => y.ObjetBinded.Nom));

        return choose;             
    }
	
	
    public ICommand SupprimerCommand
    {
        get
        {
            return _SupprimerCommand ?? (_SupprimerCommand = 
                new DelegateCommand<ProgrammeEtlVM>(OnSupprimer, CanSupprimer, false));
        }
    }
    private void OnSupprimer(ProgrammeEtlVM ProgrammeETL)
    {
        if (Prompt.ShowQuestion(string.Format(Traduction.rs_VVSupprimerETL, ProgrammeETL.ObjetBinded.Nom)) == EnumDialogResult.Yes)
        {
            this._ETLs.Remove(ProgrammeETL);
            LastUndoRedoBaseS.Add(new SuppressionProgrammeEtlUndo(_Projet, ProgrammeETL.ObjetBinded, Persistance));

            // Clears the selection so no editor stays bound to a removed program.
            if (this.SelectedProgrammation == ProgrammeETL)
            {
                this.SelectedProgrammation = null ;
            }
        }
    }
    private static bool  CanSupprimer(ProgrammeEtlVM parameter)
    {
        // A program whose schedule is currently running cannot be deleted.
        return parameter != null && !parameter.IsProgrammationEnCours;
    }    
	
	
    public ICommand RenommerCommand
    {
        get
        {
            return _RenommerCommand ??
                (_RenommerCommand = new DelegateCommand<ProgrammeEtlVM>(OnRenommer, CanRenommer, false));
        }
    }

    private bool CanRenommer(ProgrammeEtlVM parameter)
    {
        return parameter != null;
    }
    private void OnRenommer(ProgrammeEtlVM EtlVM)
    {
        // Switches the item to inline editing; the rename itself happens in the program view
        // model.
        EtlVM.IsInEdition = true;
    }

	
    public ICommand OkCommand
    {
        get
        {
            return _OkCommand ?? (_OkCommand =  new DelegateCommand(OnOk)) ;
        }
    }

    private void OnOk()
    {
        // All steps made in this session become a single entry, so one undo reverts the whole
        // dialog.
        EtlModificationUndoRedo action = new EtlModificationUndoRedo(this , LastUndoRedoBaseS);
        undoRedoManager.AjouterEtDo(action);
	    WindowManager.CloseWindow(this, true);
    }

    public ICommand AnnulerCommand
    {
        get
        {
            return _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(OnAnnuler));
        }
    }
    private void OnAnnuler()
    {
	    WindowManager.CloseWindow(this , false);
    }	
    
    
	internal IRetourAvecErreur SaveEtls()
	{
		if (_ETLs != null)
		{
			try
			{
                foreach (ProgrammeEtlVM eTLVM in this._ETLs.Where(e => e.HasPendingChanges()))
                {
                    // On the first failure the method returns at once: that program stays pending
                    // and the later ones are not attempted.
                    var retour = Persistance.EnregistrerETL(eTLVM.ObjetBinded, _Projet.Liste.EnumererArbreModele());
                    if (!retour.IsOperationReussie)
                    {
                        return retour;
                    }
					if (eTLVM.Frequences.IsModified)
					{
						// A program belongs to at most the one schedule found here, or to none.
						Programmation programmation = ((Projet)_Projet).GetProgrammationContenant(eTLVM.ObjetBinded);

						if (eTLVM.Frequences.IsRecurrenceActive)
						{
							bool isAjout = programmation == null ;
							if (isAjout)
							{
								// A new schedule takes the program's name, made unique among the
								// project's schedules, and is added to the project before it is
								// saved.
								programmation = new Programmation(NomHelper.NouveauNom(((Projet)_Projet).Programmations, eTLVM.ObjetBinded.Nom, false, true, 1), _Projet) ;
								programmation.Programmes.Add(eTLVM.ObjetBinded);
								((Projet)_Projet).Programmations.Add(programmation);
							}
							// The edited frequency is copied into the schedule so the saved
							// schedule reflects the dialog's values.
							programmation.Frequence.Copy(eTLVM.Frequences.ObjetBinded, new CopyArgs());
							RetourAvecErreur retourProgrammation = ((PersistanceMySystemClientProgramation)Persistance).EnregistrerProgrammation(programmation, isAjout);
							
							if (!retourProgrammation.IsOperationReussie)
							{
								return retourProgrammation;
							}
						}
						else if (programmation != null)
						{
							// Turning recurrence off deletes the existing schedule; a failure here
							// is shown to the user but does not stop the loop.
							var retourSupprimer = ((PersistanceMySystemClientProgramation)Persistance).SupprimerProgrammation(programmation);
							if (!retourSupprimer.IsOperationReussie)
							{
								Prompt.ShowRetourAvecErreur(retourSupprimer);
							}
						}
						
						// Flags are cleared only after their saves succeed, so a failed program
						// keeps its changes for the next attempt.
						eTLVM.Frequences.IsModified = false;
					}
					
                    eTLVM.SetPendingChanges(false);	
				}
            }
            catch (CommunicationException ex)
            {
                // A communication error is logged and shown to the user, and the loop stops.
                Journal.EcrireException(ex);
				Prompt.ShowException(ex, true );
            }
		}
		
		return RetourAvecErreur.OperationReussie;
	}
	
	public bool IsChargementEnCours
	{
		// Loading state lives on the project; this property only relays it and notifies the view.
		get => ActiveProject.AreModelesLoading;

		set
		{
			ActiveProject.AreModelesLoading = value;
			OnPropertyChanged(inPropertyNameIsChargementEnCours);
		}
	}


	public string LibelleChargementEnCours
	{
		get => ActiveProject.LibelleChargementModeles;

		set
		{
			ActiveProject.LibelleChargementModeles = value;
			OnPropertyChanged(inPropertyNameLibelleChargementEnCours);
		}
	}
	
	
	
	private void InitialiserProgrammations()
	{
		foreach (ProgrammeEtlVM programmeEtlVM in _ETLs)
		{
			programmeEtlVM.InitialiserProgrammation(undoRedoManager);
		}

		if (_ETLs.Any())
		{
			// Resetting to null first makes the next assignment a real change even when the first
			// item was already selected.
			SelectedETL = null;
			SelectedETL = _ETLs.First();
		}
	}
}
}
