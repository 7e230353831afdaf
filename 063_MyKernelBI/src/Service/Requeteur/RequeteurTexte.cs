/*
 * Runs queries against a text-file source: one of the two public initialisation methods rebuilds a
 * file model, a connection identity and optionally destination fields from persisted binary
 * groups, then creates the FileExecution that every later call delegates to. Nearly every public
 * method wraps that delegation in a try that logs the exception and turns it into an error result.
 * Because most members dereference traitementTexte with the null-forgiving operator,
 * initialisation must come first. Only the full InitialiserRequete also builds the page enumerator
 * that MoveNext, Reset and Current read. FermerConnexion releases both objects, and the finalizer
 * calls it as well.
 */
using System.Collections.Generic;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.MyException;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Helper;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Service.Requeteur
{
    public sealed class RequeteurTexte : IRequeteurTexteSimple, IEnumerableSimple
    {


        /// <summary>
        /// Holds no setup of its own. The execution, model and enumerator stay null until an
        /// initialisation method runs.
        /// </summary>
        public RequeteurTexte()
        {

        }

        /// <summary>
        /// Captured once when the object is built and reused as the start time of the in-progress
        /// task entry, so it records construction time, not query time.
        /// </summary>
        private readonly DateTime _lancement = DateTime.Now;

        /// <summary>Ce requêteur en mode construction, dans la liste des opérations en cours du serveur.</summary>
        public TacheEnCours ToTacheEnCoursDeConstruction() => new TacheEnCours(null, string.Empty, nameof(RequeteurTexte), _lancement, EnumTypeTache.RequeteTexte, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression.EnCours, 0, string.Empty, string.Empty);

        /// <summary>
        /// Closes the connection when the object is collected without an explicit FermerConnexion
        /// call. Because FermerConnexion nulls its fields, a later finalizer run does nothing more.
        /// </summary>
        ~RequeteurTexte()
        {
            FermerConnexion();
        }

        public string GetVersion()
        {
            return MyIdentity.BI.MyEditeur.Editeur.VersionComplete;
        }

        /// <summary>
        /// Null before initialisation and after FermerConnexion. Methods that use it inside a try
        /// report a NullReferenceException as an error result instead of throwing.
        /// </summary>
        private FileExecution? traitementTexte;

        /// <summary>
        /// Kept after initialisation so IsFichierSourceIdentique can validate the same model later.
        /// </summary>
        private ModeleFichier? modeleFichier;


        public void SetEtatExecutionGenerationEnregistrementDepuisTexte(EnumEtatExecution etatExecution)
        {
            // Has no try, so calling it before initialisation throws to the caller.
            traitementTexte!.SetEtat(etatExecution);
        }

        public RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpGestionnaire,
                                                       GroupePersistantBinaire gpModele,
                                                       GroupePersistantBinaire gpIdentifiantConnexion,
                                                       List<GroupePersistantBinaire> champsDestination)
        {
            //pas de gpSource
            GestionnaireFichierSource gestionnaire = new GestionnaireFichierSource();
            // The manager is loaded first because its Configuration is passed to the model's
            // constructor on the next line.
            gestionnaire.Charger(gpGestionnaire, EnumEnregistrerArgs.PourCheminAcces, false);

            modeleFichier = new ModeleFichier("Source", null, gestionnaire.Configuration, EnumTypeModele.Texte, false);
            modeleFichier.Charger(gpModele, EnumEnregistrerArgs.PourCheminAcces, false);
            Champ champ;
            IdentifiantConnexion identifiantConnexionTemp = new IdentifiantConnexion();
            // An empty identity group is skipped, and the execution then receives a
            // default-constructed IdentifiantConnexion.
            if (!gpIdentifiantConnexion.IsEmpty())
            {
                identifiantConnexionTemp.Charger(gpIdentifiantConnexion, EnumEnregistrerArgs.PourCheminAcces, false);
            }
            List<Champ> listChampDestination = new List<Champ>();
            foreach (GroupePersistantBinaire groupePersistantBinaire in champsDestination)
            {
                // Each destination field is bound to the current model and marked as finished
                // loading before it joins the list passed to LoadEnregistrements.
                champ = new Champ(modeleFichier);
                champ.Charger(groupePersistantBinaire, EnumEnregistrerArgs.PourCheminAcces, false);
                champ.OwnerChargementFini(false);
                listChampDestination.Add(champ);
            }
            // All the loading above runs outside the try, so an exception thrown while loading
            // reaches the caller instead of becoming an error result.
            InitialiserRequete(gestionnaire, identifiantConnexionTemp, modeleFichier);
            try
            {
                var reponseEnregistrements = this.traitementTexte!.LoadEnregistrements(modeleFichier, listChampDestination);
                if (!reponseEnregistrements.IsOperationReussie)
                {
                    // A failed record load is returned as the loader's own error, and in that case
                    // enumerator is not replaced.
                    return RetourAvecErreurHelper.ToRetourAvecErreur(reponseEnregistrements);
                }
                // Records are paged and kept as an enumerator, so MoveNext and Current can walk
                // them afterwards.
                enumerator = EnumerablePageHelper.AsEnumerablePage(reponseEnregistrements.Retour, null).GetEnumerator();
                return RetourAvecErreur.OperationReussie;
            }
            catch (TelbeZaException ex)
            {
                // This exception type is reported by its message only and is not written to the
                // journal, unlike the general case below.
                return new RetourAvecErreur(false, ex.Message, null, false, null);
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }


        /// <summary>
        /// Does the same loading inside a try but reads no destination fields and no records.
        /// Afterwards enumerator is still unset, so MoveNext, Reset and Current return errors.
        /// </summary>
        public RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpGestionnaire,
                                                              GroupePersistantBinaire gpModele,
                                                              GroupePersistantBinaire gpIdentifiantConnexion,
                                                              List<GroupePersistantBinaire> champsDestination)
        {
            try
            {
                GestionnaireFichierSource gestionnaire = new GestionnaireFichierSource();
                gestionnaire.Charger(gpGestionnaire, EnumEnregistrerArgs.PourCheminAcces, false);
                modeleFichier = new ModeleFichier("Source", null, gestionnaire.Configuration, EnumTypeModele.Texte, false);
                modeleFichier.Charger(gpModele, EnumEnregistrerArgs.PourCheminAcces, false);
                IdentifiantConnexion identifiantConnexionTemp = new IdentifiantConnexion();
                if (!gpIdentifiantConnexion.IsEmpty())
                {
                    identifiantConnexionTemp.Charger(gpIdentifiantConnexion, EnumEnregistrerArgs.PourCheminAcces, false);
                }
                InitialiserRequete(gestionnaire, identifiantConnexionTemp, modeleFichier);
                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        private RetourAvecErreur InitialiserRequete(GestionnaireFichierSource gestionnaire, IIdentifiantConnexion identifiantConnexionTemp, ModeleFichier modeleFichier)
        {
            // The execution takes its folder name and timeout from the model, so the model must
            // already be loaded when this runs.
            this.traitementTexte = new FileExecution(gestionnaire.Configuration, gestionnaire, identifiantConnexionTemp, modeleFichier.Nom, modeleFichier.GetNomDossierDataUnique(), modeleFichier.GetTimeOut());
            // Resets the execution state right after creation, before any state is set through
            // SetEtatExecutionGenerationEnregistrementDepuisTexte.
            this.traitementTexte.ResetEtat();
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
        {
            try
            {
                // Returns the rows already loaded by the execution, as a list of rows, each a list
                // of values.
                return this.traitementTexte!.GetRows();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public RetourAvecErreur FermerConnexion()
        {
            try
            {
                // The state is set back to waiting before disposal, while the object is still
                // usable. The null-conditional calls make repeated closes harmless.
                this.traitementTexte?.SetEtat(EnumEtatExecution.EnAttente);
                this.traitementTexte?.Dispose();
                this.traitementTexte = null;
                enumerator?.Dispose();
                enumerator = null;
                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public RetourAvecErreur<int> CountValeur()
        {
            try
            {
                // Passes the execution's count result through unchanged.
                return this.traitementTexte!.GetCount();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public RetourAvecErreur<List<string>> Colonnes()
        {
            try
            {

                // A null table asks the execution for its fields without a table filter.
                var result = this.traitementTexte!.LoadChamps(null);
                // Keeps only the field names and carries over the load's status. If Retour is
                // null, the name list is null too.
                return result.ToRetour(result.Retour?.Select(c => c.Nom).ToList());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public List<RetourAvecErreur<List<string>>> GetLigneBrut(int nbRowsToDisplay)
        {
            try
            {
                // On success, each returned entry stands for one raw line and carries its own
                // status.
                return this.traitementTexte!.GetLignesBrutWithPosition(nbRowsToDisplay)!;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                List<RetourAvecErreur<List<string>>> result = new List<RetourAvecErreur<List<string>>>();
                // Any exception becomes a list with a single error entry, so callers always
                // receive a list.
                result.Add(new(ex));
                return result;
            }
        }
        public RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay)
        {
            try
            {
                // The processor is cast to TraitementTexte. Any other processor type raises
                // InvalidCastException, which the catch turns into an error result.
                return ((TraitementTexte)this.traitementTexte!.GetProcessor()).GetDataInfo(nbRowsToDisplay);
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }


        public RetourAvecErreur<bool> IsFichierSourceIdentique()
        {
            try
            {
                // Validates the stored model against the current source file and wraps the boolean
                // outcome in a result.
                return RetourAvecErreurHelper.Create(this.traitementTexte!.ValiderModele(modeleFichier!));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        /// <summary>
        /// Loads the source fields of the given table and packs them under the key the client reads (Table.Champs),
        /// returning the loader's error unchanged when it fails.
        /// </summary>
        public RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
        {
            try
            {
                var reponseChampSouce = this.traitementTexte!.LoadChamps(gTable);
                if (!reponseChampSouce.IsOperationReussie)
                {
                    return reponseChampSouce.ToRetour<GroupePersistantBinaire>();
                }
                // The fields are stored under the name of Table.Champs, which is the key the
                // client reads.
                GroupePersistantDico gpTableSource = new GroupePersistantDico("TableSource");

                gpTableSource.AjouterFromList(EnumEnregistrerArgs.PourCheminAcces, reponseChampSouce.Retour, nameof(Table.Champs));
                return RetourAvecErreurHelper.Create(gpTableSource.ToGroupePersistantBinaire());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public async System.Threading.Tasks.Task<IRetourAvecErreur> TesterConnexion()
        {
            // Has no try, so a missing execution or a connection fault surfaces as an exception
            // from the awaited task.
            return await this.traitementTexte!.TesterConnexion();
        }

        #region IEnumerableSimple

        /// <summary>
        /// Set only by the full InitialiserRequete and disposed by FermerConnexion, so enumeration
        /// works only between those two calls.
        /// </summary>
        IEnumerator<Page<RetourAvecListErreur<Enregistrement>>>? enumerator;

        public RetourAvecErreur<bool> MoveNext()
        {
            try
            {
                // Wraps the enumerator's result: true means a page is available through Current.
                return RetourAvecErreurHelper.Create(enumerator!.MoveNext());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public RetourAvecErreur Reset()
        {
            try
            {
                // Delegates to the enumerator's own Reset, and any exception it throws becomes an
                // error result.
                enumerator!.Reset();
                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }

        public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
        {
            try
            {
                // Returns the page at the current position, so it is meaningful only after
                // MoveNext has returned true.
                return RetourAvecErreurHelper.Create(enumerator!.Current);
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new(ex);
            }
        }
        #endregion
    }
}
