/*
 * Keeps the list of scheduled programmations for one administrator project. It wraps each
 * Programmation model in a ProgrammationVM, sorts the list, sets each item's visibility from the
 * logged licence, and saves items through the persistence layer. Add and delete go through the
 * shared undo/redo manager. The service listener sends execution callbacks for programmations,
 * ETLs, models, expeditions, diffusions and commands, and these are forwarded to the
 * ProgrammationVM whose Identifiant matches. Programmations stays null until
 * ActualiserProgrammations first runs, so callbacks and saving check for null. The
 * dIsInExecutionCallBack flag, set during callbacks, lets Fermer wait before it disposes the
 * listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyData.BI;
using MyData.BI.Persistance.Classe;
using MyData.BI.Persistance.Interface;
using IxbeRix.RUI.VueModele.Helper;
using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Enum;
using MyIdentity.BI.Helper;
using MyIdentity.Service.Abstraction.Interface;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele;

[CallbackBehavior(UseSynchronizationContext = false)]
public sealed partial class GestionProgrammationVM : VueModeleBase,IGestionProgrammeVM, IServiceProgrammationCallBack, IServiceETLCallBack,
                                                     IServiceExpeditionCallBack, IServiceCommandeCallBack
{
    #region Fields

    /// <summary>
    /// Shared with every ProgrammationVM created here and with the add/delete undo entries, so
    /// these actions land on one undo stack.
    /// </summary>
    private readonly UndoRedoManager                dUndoredoManager;
    /// <summary>
    /// Created in the constructor with this instance as the callback target. Fermer closes and
    /// disposes it.
    /// </summary>
    private readonly ServiceEcouteurProgrammationClient dServiceProgrammationCallBack;
    private readonly SourceProjetClient                 dSource;
    /// <summary>
    /// The bound model taken from the DC passed to the constructor. Model-level data (name,
    /// programmation list) is read from here.
    /// </summary>
    private readonly ProjetAdministrator                dProjet;

    /// <summary>
    /// The wrapping DC for the same project. It is passed on to each new ProgrammationVM.
    /// </summary>
    private readonly ProjetAdministratorDC dAdministrator;

    /// <summary>
    /// Null until ActualiserProgrammations builds it. Callbacks and EnregistrerProgrammations test
    /// for null before using it.
    /// </summary>
    private MyObservableCollectionSimple<ProgrammationVM> dProgrammations;
    /// <summary>
    /// Property names are resolved once per type through the expression helper and reused in every
    /// OnPropertyChanged call.
    /// </summary>
    private static readonly string                        dNomPropriete_Programmations = ReflexionHelper<GestionProgrammationVM>.GetNomMembreAvecAjout(_ => _.Programmations);

    private ProgrammationVM dSelectedProgrammation;
    private static readonly string                        dNomPropriete_SelectedProgrammation = ReflexionHelper<GestionProgrammationVM>.GetNomMembreAvecAjout(_ => _.SelectedProgrammation);

    /// <summary>
    /// NombreProgrammations has no backing field. Its change is raised only through
    /// NotifyNombreProgrammationsChanged.
    /// </summary>
    private static readonly string dNomPropriete_NombreProgrammations = ReflexionHelper<GestionProgrammationVM>.GetNomMembreAvecAjout(_ => _.NombreProgrammations);

    /// <summary>
    /// The commands are created lazily on first access with ??= and then reused.
    /// </summary>
    private ICommand                          dAjouterProgrammationCommand;
    private ICommand                          dSupprimerCommand;
    private ICommand                          dRenommerCommand;

    /// <summary>
    /// True while a callback is forwarding to a ProgrammationVM, and reset in each callback's
    /// finally block. Fermer polls it before disposing the listener.
    /// </summary>
    private bool dIsInExecutionCallBack;

    #endregion
    
    /// <summary>
    /// Only stores references and prepares the listener here. The view-model collection is built
    /// later by ActualiserProgrammations.
    /// </summary>
    internal GestionProgrammationVM(ProjetAdministratorDC projet,SourceProjetClient source,UndoRedoManager undoredoManager)
    {
        dProjet = projet.ObjetBinded;
        dSource = source;
        dUndoredoManager = undoredoManager;

        dAdministrator = projet;
        dServiceProgrammationCallBack = new ServiceEcouteurProgrammationClient(this, source.Configuration);

        // If the authentication returns extensions for the project name, each Programmation model
        // receives them. Otherwise the models are left as they are. The cast throws
        // InvalidCastException if the source's persistence is not a PersistanceProjetBase.
        if (((PersistanceProjetBase) GetSourceProjet().PersistanceProjet).GetAuthentification().GetExtensions(GetProjetAdministrateur().Nom).TryGetRetour(out var extensions))
        {
            GetProjetAdministrateur().Programmations.ForEach(item => item.SetProprietesInside(extensions));
        }
    }

    internal SourceProjetClient GetSourceProjet() => dSource;
    internal ProjetAdministrator GetProjetAdministrateur() => dProjet;

    public ProjetAdministratorDC ProjetAdministratorDC => dAdministrator;

    /// <summary>
    /// The setter is private and raises the change notification, so bindings pick up a collection
    /// that was replaced.
    /// </summary>
    public MyObservableCollectionSimple<ProgrammationVM> Programmations
    {
        get => dProgrammations;
        private set
        {
            dProgrammations = value;
            OnPropertyChanged(dNomPropriete_Programmations);
        }
    }

    /// <summary>
    /// A null value only stores the value and raises the notification. A non-null value also
    /// refreshes the summary and starts loading the history.
    /// </summary>
    public ProgrammationVM SelectedProgrammation
    {
        get => dSelectedProgrammation;
        set
        {
            dSelectedProgrammation = value;
            if (dSelectedProgrammation != null)
            {
                dSelectedProgrammation.ActualiserResume();
                // The delegate returns the Task from ChargerHistoriqueAsync, and that Task is not
                // awaited, so the setter returns while the history may still be loading. Without
                // an Application (Application.Current is null), no history is loaded.
                Application.Current?.Dispatcher.Invoke(delegate
                {
                    return dSelectedProgrammation.ChargerHistoriqueAsync();
                });
            }

            OnPropertyChanged(dNomPropriete_SelectedProgrammation);
        }
    }

    /// <summary>
    /// Counts model programmations, not view models, that the logged licence allows to show. For
    /// example, 3 allowed out of 5 gives " (3)". With no logged licence every check is false and
    /// the result is " (0)".
    /// </summary>
    public string NombreProgrammations => $" ({GetProjetAdministrateur().Programmations.Count(IsExtensionValide)})";

    #region IGestionProgrammeVM

    #region Commands
    
    /// <summary>
    /// Always true.
    /// </summary>
    public bool IsDisplayFrequence => true;

    /// <summary>
    /// Builds a name that is not yet used among the current view-model names, from the translated
    /// base name. It then creates the model attached to the project, wraps it, and marks it as
    /// modified. Nothing here inserts it into Programmations directly; the undo entry passed to
    /// AjouterEtDo carries it.
    /// </summary>
    public ICommand AjouterProgrammationCommand => dAjouterProgrammationCommand ??= new DelegateCommand(() =>
    {
        // Programmations must already be built. On a null collection, Select throws
        // ArgumentNullException.
        var programmation = new Programmation(NomHelper.NouveauNom(Programmations.Select(_ => _.Nom), Traduction.rs_Programmation, false),GetProjetAdministrateur());
        var  programmationVm = new ProgrammationVM(this.ProjetAdministratorDC,this, programmation, dUndoredoManager, dSource.UtilisateurLogged);
        programmationVm.SetIsModified(true);
        var programmationCreer = programmationVm;

        var undo = new AjoutProgrammationUndoRedo(this, programmationCreer, true);
        dUndoredoManager.AjouterEtDo(undo);
    });
    
    /// <summary>
    /// Internal so that code outside the class can refresh the count label after the list changes.
    /// </summary>
    internal void NotifyNombreProgrammationsChanged()
    {
        OnPropertyChanged(dNomPropriete_NombreProgrammations);
    }

    /// <summary>
    /// Can run only for a non-null item whose IsProgrammationEnCours is false, so a running
    /// programmation cannot be deleted.
    /// </summary>
    public ICommand SupprimerCommand => dSupprimerCommand ??= new DelegateCommand<IProgrammationVM>(OnSupprimerCommand,item => item is { IsProgrammationEnCours: false } );
    
    /// <summary>
    /// Nothing happens unless the user answers Oui. The interface argument is cast to
    /// ProgrammationVM, and the source's persistence is cast to
    /// PersistanceMySystemClientProgramation for the undo entry. Either cast throws if the instance
    /// has another type.
    /// </summary>
    private void OnSupprimerCommand(IProgrammationVM programmation)
    {
        if (Prompt.ShowQuestion(string.Format(Traduction.rs_EtesVousSurVouloirSupprimerProgrammationX, programmation.Nom)) == EnumDialogResult.Oui )
        {
            var mysystemProgrammation = (PersistanceMySystemClientProgramation)((PersistanceProjetBase)dSource.PersistanceProjet).GetPersistance();


            var undo = new SuppressionProgrammationUndoRedo((ProgrammationVM) programmation, this,mysystemProgrammation, true);
            dUndoredoManager.AjouterEtDo(undo);

        }
    }

    /// <summary>
    /// Only switches the item into edit mode. No can-execute predicate is given.
    /// </summary>
    public ICommand RenommerCommand => dRenommerCommand ??= new DelegateCommand<ProgrammationVM>(vm => vm.IsInEdition = true, null,false);
    
    #endregion
    
    /// <summary>
    /// async void, so callers cannot await it. The list is rebuilt when it is still null or when
    /// isForcer is set. Otherwise only the SMTP rule of each item is checked again. In both cases
    /// the histories are then loaded one after another.
    /// </summary>
    public async void ActualiserProgrammations(bool isForcer = false)
    {
        if (Programmations == null || isForcer)
        {
            // One new view model per model programmation. Any previous selection still refers to
            // an item of the old collection until it is reassigned below.
            Programmations = new MyObservableCollectionSimple<ProgrammationVM>(GetProjetAdministrateur().Programmations.Select(GetNewProgrammationVM));

            Programmations.Trier(new ProgrammationComparer());
            
            // CalculerIsVisible runs after this step and assigns IsVisible on every item.
            if (((PersistanceProjetBase) GetSourceProjet().PersistanceProjet).GetAuthentification().GetExtensions(GetProjetAdministrateur().Nom).TryGetRetour(out var extensions))
            {
                Programmations.ForEach(item => item.ActualiserIsVisible(extensions));
            }
            
            CalculerIsVisible();
            // With an empty list the previous selection is kept. Otherwise the first visible item
            // is selected, or null if none is visible.
            if (Programmations.Any())
            {
                SelectedProgrammation = Programmations.FirstOrDefault(item => item.IsVisible);
            }
        }
        else
        {
            foreach (var programmation in Programmations)
            {
                // Runs the SMTP rule check again. EnregistrerProgrammations uses IsRespected from
                // this check as its filter.
                programmation.RegleSMTPValide.Verifier();
            }
        }


        // Iterates over a snapshot, so adding or removing items during the awaits does not break
        // the enumeration.
        foreach (var item in Programmations.ToList())
        {
            await item.ChargerHistoriqueAsync();
        }
    }
    
        
    /// <summary>
    /// Runs the helper for unlicensed elements on a copy of the list. It then sets IsVisible to
    /// true only when a licence is logged and it allows the item's ItemExtensionVM.
    /// </summary>
    private void CalculerIsVisible()
    {
        var xxx = Programmations.ToList();
        CalculItemProjetSansLicenceHelper.InitialiserElementsSansLicence(GetProjetAdministrateur(),GetSourceProjet().Configuration,xxx);

        foreach (var programmationVM in Programmations)
        {
            programmationVM.IsVisible = GetSourceProjet().LicenceLogged?.IsAutoriserAfficherElementAdministrator(programmationVM.ItemExtensionVM) ?? false;
        }
    }

    

    /// <summary>
    /// Saves each item whose SMTP rule is respected and silently skips the others. It stops at the
    /// first failure and returns that error. For example, with A, B and C where B fails, A is saved
    /// and cleared, B's error is returned, and C is not tried. A null collection counts as success.
    /// </summary>
    internal RetourAvecErreur EnregistrerProgrammations(PersistanceMySystemClientLectureEcriture persistanceMysystem)
    {
        if (Programmations != null)
        {
            foreach (var programmation in Programmations.Where(_ => _.RegleSMTPValide.IsRespected ))
            {
                // The argument must actually be a PersistanceMySystemClientProgramation, or the
                // cast throws InvalidCastException.
                var retour = ((PersistanceMySystemClientProgramation) persistanceMysystem).EnregistrerProgrammation(programmation.ObjetBinded, false);
                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
                // Cleared only after a successful save, so a failed item stays marked as modified.
                programmation.SetIsModified(false);
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Only removes the item from the collection. It does not touch persistence and does not raise
    /// the count notification.
    /// </summary>
    internal void RetirerProgrammation(ProgrammationVM programmation)
    {
        Programmations.Remove(programmation);
    }

    IObservableCollection IGestionProgrammeVM.Programmations => Programmations;

    IProgrammationVM IGestionProgrammeVM.SelectedProgrammation
    {
        get => SelectedProgrammation;
        // Casting null is allowed. Any other type than ProgrammationVM throws
        // InvalidCastException.
        set => SelectedProgrammation = (ProgrammationVM) value;
    }

    #endregion

    public bool CanSupprimerElement => true;

    /// <summary>
    /// Stops the listener service before waiting, then polls every 10 ms until no callback is
    /// running, and only then disposes the client. The wait has no timeout, so a callback that
    /// never returns keeps Fermer blocked.
    /// </summary>
    internal void Fermer()
    {
        dServiceProgrammationCallBack.FermerService();
        while (dIsInExecutionCallBack)
        {
            System.Threading.Thread.Sleep(10);
        }

        dServiceProgrammationCallBack.Dispose();
    }

    #region IServiceProgrammationCallBack

    /// <summary>
    /// The WCF callback behaviour on the class disables the synchronization context, so callbacks
    /// arrive off the UI thread. The callback is handled only when the token's project name matches
    /// this project, ignoring case. An unknown idProgrammation is ignored through ?.; exceptions
    /// are logged and shown, and the flag is cleared in finally.
    /// </summary>
    public void CallBack_LancerProgrammation(string idProgrammation, Jeton jeton, DateTime lancement, string nomProgrammation)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                Programmations?.FirstOrDefault(programmationVM => programmationVM.ObjetBinded.Identifiant == idProgrammation)
                               ?.CallBack_LancerProgrammation(idProgrammation, jeton, lancement, nomProgrammation);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
        
    }


    /// <summary>
    /// Same forwarding pattern as the launch callback: project name check, lookup by Identifiant,
    /// then log and show on error.
    /// </summary>
    public void CallBack_ProgrammationTermined(string idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                Programmations?.FirstOrDefault(programmationVM => programmationVM.ObjetBinded.Identifiant == idProgrammation)
                               ?.CallBack_ProgrammationTermined(idProgrammation, jeton);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// The ETL callbacks do not compare jeton.NomProjet. They forward based only on
    /// idProgrammation, so a null jeton does not stop forwarding here.
    /// </summary>
    public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (Programmations != null)
            {
                Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                               ?.CallBack_EtatETL(idETL, programId, idModele, etat, nbModeleTotal, nbModeleFini, nbModeleEnCours, jeton, idProgrammation, logDetailErreur);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Forwards the row counters (added, modified, deleted, errors, warnings) unchanged to the
    /// matching item.
    /// </summary>
    public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning,
                                                string    idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (Programmations != null)
            {
                Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                               ?.CallBack_MettreAJourNombreLigne(idETL, programId, idModele, message, nbAjouted, nbModified, nbSupprimed, nbtErreur, nbWarning, idProgrammation, jeton);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }


    /// <summary>
    /// Same routing by idProgrammation without a project check. An item that is not found is
    /// skipped.
    /// </summary>
    public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (Programmations != null)
            {
                Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                               ?.CallBack_LancerETL(idETL, programId, jeton, idProgrammation, lancement, nomETL);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// The final ETL state is passed on as given. No state is kept at this level.
    /// </summary>
    public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (Programmations != null)
            {
                Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                               ?.CallBack_ETLTermined(idETL, programId, jeton, idProgrammation, etatProgressionEtl);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// This callback and the other model callbacks check the project name again before routing. A
    /// null jeton throws there, and the catch logs and shows the error.
    /// </summary>
    public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_LancerModele(idETL, programId, idModele, lancement, idProgrammation, nomModele, jeton);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Reports the end of a model run with its final state to the matching programmation.
    /// </summary>
    public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_ModeleTermined(idETL, programId, idModele, etat, idProgrammation, jeton);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }    }

    public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation)
    {
    }

    public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail)
    {
    }

    /// <summary>
    /// Forwards the expedition progress: diffusion counts, recipients, error text and the optional
    /// percentage. It only does so when the project matches and the list exists.
    /// </summary>
    public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours,
                                        string  destinataires, string erreur, int? progression, string idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_EtatExpedition(idExpedition, idDiffusion, etat, nbDiffusionTotal, nbDiffusionFini, nbDiffusionEnCours, destinataires, erreur, progression, idProgrammation,
                                                             jeton);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Expedition start, with the same project check and lookup by identifier.
    /// </summary>
    public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_LancerExpedition(idExpedition, idProgrammation, jeton, lancement, nomExpedition);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Expedition end. No state is passed apart from the identifiers and the token.
    /// </summary>
    public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_ExpeditionTermined(idExpedition, idProgrammation, jeton);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Diffusion start, routed like the expedition callbacks.
    /// </summary>
    public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_LancerDiffusion(idExpedition, idDiffusion, lancement, idProgrammation, jeton, nomDiffusion);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Diffusion end, carrying its final state.
    /// </summary>
    public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_DiffusionTermined(idExpedition, idDiffusion, etat, idProgrammation, jeton);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Command start, routed by idProgrammation after the project name check.
    /// </summary>
    public void CallBack_LancerCommande(string programId, string idProgrammation, Jeton jeton, DateTime lancement, string nomCommande)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_LancerCommande(programId, idProgrammation, jeton, lancement, nomCommande);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    /// <summary>
    /// Command end, carrying its final state.
    /// </summary>
    public void CallBack_CommandeTermined(string programId, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
    {
        try
        {
            dIsInExecutionCallBack = true;
            if (GetProjetAdministrateur().Nom.Equals(jeton.NomProjet, StringComparison.OrdinalIgnoreCase))
            {
                if (Programmations != null)
                {
                    Programmations?.FirstOrDefault(vm => vm.ObjetBinded.Identifiant == idProgrammation)
                                   ?.CallBack_CommandeTermined(programId, etat, idProgrammation, jeton);
                }
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
        finally
        {
            dIsInExecutionCallBack = false;
        }
    }

    public void CallBack_CreerTableau(Jeton jeton, DateTime lancement)
    {
    }

    public void CallBack_AnnulationCreation(Jeton jeton)
    {
    }

    public void CallBack_TableauTermined(Jeton jeton)
    {
    }

    #endregion

    /// <summary>
    /// Used by NombreProgrammations and checks the model itself. CalculerIsVisible instead passes
    /// the view model's ItemExtensionVM. Without a logged licence the result is false.
    /// </summary>
    private bool IsExtensionValide(Programmation programmation)
    {
        return GetSourceProjet().LicenceLogged?.IsAutoriserAfficherElementAdministrator(programmation) ?? false;
    }

    /// <summary>
    /// Factory used when the list is rebuilt. It passes the same arguments as the add command, so
    /// rebuilt and new items share the undo manager and the logged user.
    /// </summary>
    private ProgrammationVM GetNewProgrammationVM(Programmation programmation)
    {
        return new ProgrammationVM(ProjetAdministratorDC,this,programmation,dUndoredoManager,dSource.UtilisateurLogged);
    }
}
