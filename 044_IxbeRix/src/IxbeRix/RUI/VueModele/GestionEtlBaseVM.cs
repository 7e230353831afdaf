/*
 * Abstract view model that lists a project's ETL programs and keeps their state in step with ETL
 * service callbacks. The constructor keeps the project and source and, when asked, calls
 * InitialiserCommunication. That method gets the persistence, opens a ServiceETLClient with this
 * object as its callback target, and loads the project's ETLs and programmations once. Derived
 * classes then call InitialiserETLs, which wraps each ProgrammeEtl through GetProgrammeETL into
 * the ETLs collection. The callback methods find the matching item by program identifier and
 * update it. FermerGestionETL disposes the service.
 */
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using IxbeRix.RUI.Service;

using IxbeRix.RUI.VueModele.Interface;
using MyException.FW.Classe;

using MyException.FW.Interface;
using MyIdentity.BI.Persistance.Classe;

using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyRequest;
using MyKernel.BI.Service.Interface;
using MyKernel.RUI.Service.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Visitor;

using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.GestionEtl;
using MyTranslation.FW;
using System;
using System.Linq;


using System.Windows;

namespace IxbeRix.RUI.VueModele
{
    public abstract class GestionEtlBaseVM<T> : VueModeleBaseDC, IGestionEtlBaseVM, IServiceETLCallBack where T : ProgrammeEtlBaseVM
    {
        protected readonly ProjetData _Projet;

        protected readonly SourceProjetClient _Source;

        protected MyObservableCollectionSimple<T> _ETLs;

        /// <summary>
        /// Binding name for ETLs, resolved once per closed generic type by the static constructor;
        /// InitialiserETLs raises it after replacing the collection.
        /// </summary>
        private static readonly string ETLsName;

        private static readonly string SelectedETLName;

        public IxbeRix.RUI.Service.ServiceETLClient Service { get; private set; }

        public MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture Persistance { get; private set; }

        /// <summary>
        /// False only for one product value of EditeurRUI.Produit; true for every other product.
        /// </summary>
        public bool CanSupprimerElement
        {
            get
            {
                return (EditeurRUI.Produit != MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.CyriTiaStarter);
            }
        }

        public MyObservableCollectionSimple<T> ETLs { get { return _ETLs; } }

        private T selectedETL; public T SelectedETL
        {
            get
            {
                return selectedETL;
            }
            // Setting always raises the notification and then calls the FinaliserSelectedETL hook,
            // even when the value is unchanged, so derived hooks see the new selection already
            // published.
            set
            {
                selectedETL = value;
                this.OnPropertyChanged(SelectedETLName);
                FinaliserSelectedETL();
            }
        }

        static GestionEtlBaseVM() { ETLsName = MyCore.FW.Helper.ReflexionHelper<GestionEtlBaseVM<T>>.GetNomMembreAvecAjout(x => x.ETLs); SelectedETLName = MyCore.FW.Helper.ReflexionHelper<GestionEtlBaseVM<T>>.GetNomMembreAvecAjout(x => x.SelectedETL); }

        protected GestionEtlBaseVM(ProjetData projet, SourceProjetClient source, bool isInitialiser) { _Projet = projet; _Source = source; if (isInitialiser) { InitialiserCommunication(); } }

        /// <summary>
        /// Derived classes map a program to its item view model; returning null leaves that program
        /// out of the list.
        /// </summary>
        protected abstract T GetProgrammeETL(ProgrammeEtl program);

        protected virtual void FinaliserSelectedETL() { }

        /// <summary>
        /// Must run after InitialiserCommunication, because it reads _Projet.ProgrammesETLs, which
        /// that method loads.
        /// </summary>
        protected void InitialiserETLs()
        {

            // The hard cast throws InvalidCastException if the project does not implement
            // IGenerateurIdentifiant<IProgrammable>.
            _Projet.GestionUtilisateurs.FinirChargementAutorisationsEtl((IGenerateurIdentifiant<IProgrammable>)_Projet);

            var listeAAfficher = (from p in _Projet.ProgrammesETLs select GetProgrammeETL(p)).Where(x => x != null).ToList();

            // Only items that implement IItemExtensionVM get license processing. A failed result
            // is shown to the user, but the items are still listed.
            var retourLicence = MyKernel.RUI.Helper.LicenceCommercialeRUIHelper.TraiteElementsSousLicenceCommerciale(_Source.Configuration, listeAAfficher.OfType<IItemExtensionVM>().ToList(), _Projet.Nom);
            if (retourLicence.Resultat != EnumRetour.Succes)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreurEtWarning(retourLicence);
            }

            // A new collection replaces the old one rather than being filled in place, so the ETLs
            // notification below is needed for bindings to pick it up.
            _ETLs = new MyObservableCollectionSimple<T>(listeAAfficher);

            // With an empty list the previous SelectedETL is kept, not cleared.
            if (_ETLs.Any())
            {
                SelectedETL = _ETLs.First();
            }
            OnPropertyChanged(ETLsName);
        }

        internal virtual void InitialiserCommunication()
        {
            Persistance = (PersistanceMySystemClientLectureEcriture)_Source.PersistanceProjet.GetPersistance();
            // Passing this makes the CallBack_* methods below receive the service's notifications,
            // under the persistence jeton.
            Service = new ServiceETLClient(this, _Source.Configuration, Persistance.Jeton);
            Service.AbonnerService();
            Service.AbonnerEcouteur();

            // The flag is set even when loading fails, so later view models on the same project
            // don't retry the load.
            if (!_Projet.IsProgrammationsETLsCharged)
            {
                // The as-cast yields null if the persistence is not a
                // PersistanceMySystemClientProgramation, and the call then throws.
                var chargerRetour = (Persistance as PersistanceMySystemClientProgramation).ChargerETLs(_Projet.ProgrammesETLs);
                if (!chargerRetour.IsOperationReussie)
                {
                    GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(chargerRetour, String.Empty);
                }

                _Projet.IsProgrammationsETLsCharged = true;
            }

            // As with ETLs, programmations are loaded at most once per project, whether or not the
            // load succeeds.
            if (!_Projet.IsProgrammationsCharged)
            {
                var retourRecuperationProgrammations = (Persistance as PersistanceMySystemClientProgramation).ChargerProgrammations(_Projet, _Projet, true);
                if (!retourRecuperationProgrammations.IsOperationReussie)
                {
                    GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retourRecuperationProgrammations, String.Empty);
                }
                _Projet.IsProgrammationsCharged = true;
            }
        }
        #region Service

        /// <summary>
        /// Exceptions from Dispose are logged and shown, not rethrown, so closing the screen always
        /// completes.
        /// </summary>
        public void FermerGestionETL()
        {
            try
            {
                Service.Dispose();
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                GalroVik.FW.Classe.Prompt.ShowException(e);
            }
        }
        #endregion
        #region Appel de Service ETL

        /// <summary>
        /// Ignores notifications from other projects by comparing the jeton's project name without
        /// regard to case. The null-conditional covers callbacks that arrive before InitialiserETLs
        /// has built the collection.
        /// </summary>
        public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur)
        {
            if (!_Projet.Nom.Equals(jeton.NomProjet, System.StringComparison.OrdinalIgnoreCase)) return;

            // Identifier matching here ignores case; the other callbacks use ordinal,
            // case-sensitive ==.
            var pi = _ETLs?.FirstOrDefault(x => x.ObjetBinded.Identifiant.Equals(programId, StringComparison.OrdinalIgnoreCase));
            if (pi == null) return;

            pi.Etat = etat;
        }

        public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL)
        {
            try
            {

                if (!_Projet.Nom.Equals(jeton.NomProjet, System.StringComparison.OrdinalIgnoreCase)) return;
                var pi = _ETLs?.FirstOrDefault(x => x.ObjetBinded.Identifiant == programId);
                if (pi == null)
                {
                    return;
                }

                // Copies the run date from the bound program into the view model before marking
                // the item EnCours, then refreshes its displayed status.
                pi.DateDerniereExecution = pi.ObjetBinded.DateDerniereExecution;
                pi.Etat = EnumEtatProgression.EnCours;

                pi.RefreshStatus();
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                GalroVik.FW.Classe.Prompt.ShowException(e);
            }
        }

        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl)
        {
            try
            {

                if (!_Projet.Nom.Equals(jeton.NomProjet, System.StringComparison.OrdinalIgnoreCase)) return;

                var pi = _ETLs?.FirstOrDefault(x => x.ObjetBinded.Identifiant == programId);
                if (pi == null)
                {
                    return;
                }

                pi.Etat = etatProgressionEtl;
                // Clears the running-programmation flag as well as setting the final state, and
                // reloads the launch history so the finished run appears.
                pi.IsProgrammationEnCours = false;

                pi.RefreshStatus();
                pi.ActualiserHistoriqueLancements();
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
                GalroVik.FW.Classe.Prompt.ShowException(e);
            }
        }

        /// <summary>
        /// Model-level, row-count and index events are part of IServiceETLCallBack but are not used
        /// by this view model.
        /// </summary>
        public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton)
        {
        }

        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbErreur, int nbWarning, string idProgrammation, Jeton jeton)
        {
        }

        public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
        {
        }

        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation)
        {
        }

        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail)
        {
        }
        #endregion
    }
}
