/*
 * Serves queries on Excel files. InitialiserRequete rebuilds the file manager, model, connection
 * identifier and destination fields from binary persistent groups, creates an ExcelExecutionEngine
 * and keeps a page enumerator over its records. Most other methods delegate to that engine,
 * logging exceptions and returning them as error results instead of throwing. MoveNext, Current
 * and Reset step through the stored pages, so they need InitialiserRequete to have run first;
 * InitialiserRequetePourConfiguration only builds the engine. FermerConnexion, also run by the
 * finalizer, cancels and releases both the engine and the enumerator.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Struct;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class RequeteurExcel : IRequeteurExcelSimple, IEnumerableSimple
    {
        #region Private Data
        /// <summary>
        /// Created by InitialiserRequeteCore and used by the query methods; null before
        /// initialisation and after FermerConnexion.
        /// </summary>
        private ExcelExecutionEngine _interpreteurRequete;
        /// <summary>
        /// Page enumerator over the engine's records. Only a successful InitialiserRequete sets it,
        /// and MoveNext, Current and Reset read it.
        /// </summary>
        private IEnumerator<Page<RetourAvecListErreur<Enregistrement>>> _enumeratorPage;
        #endregion
        #region Constructors    
        public RequeteurExcel() : base() { }

        /// <summary>
        /// Destructeur du requeteur
        /// </summary>
        ~RequeteurExcel()
        {
            // Releases the engine and the page enumerator if no one closed them. FermerConnexion
            // checks both fields for null, so this call is harmless after an explicit close.
            FermerConnexion();
        }
        #endregion
        /// <summary>
        /// Retourne la version minimal du client pour faire marcher le requeteur
        /// </summary>
        public string GetVersion()
        {
            return Editeur.VersionComplete;
        }

        /// <summary>
        /// Answers success without touching the engine, so it also works before initialisation.
        /// </summary>
        public RetourAvecErreur Ping() => RetourAvecErreur.OperationReussie;

        /// <summary>
        /// Indique la mise en pause
        /// </summary>
        public void SetEtatExecutionGenerationEnregistrementDepuisExcel(EnumEtatExecution etatExecution)
        {
            // Needs an initialised engine: the field is null before InitialiserRequete and after
            // FermerConnexion.
            _interpreteurRequete.SetEtatExecutionGenerationEnregistrement(etatExecution);
        }
        #region Necessaire pour le requeteur méthode codée en dure
        /// <summary>
        /// Initialiser le moteur pour le requetage
        /// </summary>
        public RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpGestionnaireFichier,
                                                            GroupePersistantBinaire gpModele,
                                                            GroupePersistantBinaire gpIdentifiantConnexion,
                                                            List<GroupePersistantBinaire> champsDestination)
        {
            GestionnaireFichierSource gestionnaireFichier = new GestionnaireFichierSource();
            // The file manager is loaded first because its Configuration goes to the model here
            // and to the engine later.
            gestionnaireFichier.ChargerSynchrone((IGroupePersistantIndirect)gpGestionnaireFichier,
                                                 EnumEnregistrerArgs.CompletBinaire);

            // The model is created empty for that configuration with type Excel, then filled from
            // its binary group. It stays in _modele, where IsFichierSourceIdentique compares
            // against it.
            _modele = new ModeleFichier(nameof(ModeleFichier), null, gestionnaireFichier.Configuration,
                                        EnumTypeModele.Excel, false);
            _modele.ChargerSynchrone((IGroupePersistantIndirect)gpModele,
                                     EnumEnregistrerArgs.CompletBinaire);
            Champ champ;

            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> executionEnumerable;

            IdentifiantConnexion identifiant = new IdentifiantConnexion();
            // An empty group leaves a freshly built identifier, so initialisation goes on without
            // stored connection data.
            if (!gpIdentifiantConnexion.IsEmpty())
            {
                identifiant.ChargerSynchrone((IGroupePersistantIndirect)gpIdentifiantConnexion,
                            EnumEnregistrerArgs.CompletBinaire);
            }

            List<Champ> champs = [];
            foreach (GroupePersistantBinaire item in champsDestination)
            {
                // Each field is created against the model loaded above, so the model must be ready
                // before this loop.
                champ = new Champ(_modele);
                champ.ChargerSynchrone((IGroupePersistantIndirect)item,
                                      EnumEnregistrerArgs.CompletBinaire);
                champ.OwnerChargementFini(false);

                champs.Add(champ);
            }
            // Builds the engine from the file manager, identifier and model.
            // InitialiserRequeteCore returns success whenever it does not throw.
            RetourAvecErreur retour = InitialiserRequeteCore(gestionnaireFichier,
                                                            identifiant, _modele);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            try
            {
                // Runs the query for the destination fields. Only on success are the records cut
                // into pages, and that enumerator is kept for MoveNext, Current and Reset.
                executionEnumerable = _interpreteurRequete.RequeteExcelsynchrone(_modele,
                                                 champs);
                if (!executionEnumerable.IsOperationReussie)
                {
                    return executionEnumerable.ToRetourAvecErreur();
                }

                _enumeratorPage = executionEnumerable.Retour.AsEnumerablePage().GetEnumerator();

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Initialiser Sans le requetage
        /// </summary>
        public RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpGestionnaireFichier,
                                                            GroupePersistantBinaire gpModele,
                                                            GroupePersistantBinaire gpIdentifiantConnexion,
                                                            List<GroupePersistantBinaire> champsDestination)
        {
            // Does the same loading as InitialiserRequete, but with no destination fields and no
            // query. _enumeratorPage is therefore not set here. All the loading sits inside the
            // try, so a bad group comes back as an error result.
            try
            {
                GestionnaireFichierSource gestionnaireFichier = new GestionnaireFichierSource();
                gestionnaireFichier.ChargerSynchrone((IGroupePersistantIndirect)gpGestionnaireFichier,
                                                     EnumEnregistrerArgs.CompletBinaire);

                _modele = new ModeleFichier(nameof(ModeleFichier), null, gestionnaireFichier.Configuration,
                                            EnumTypeModele.Excel, false);
                _modele.ChargerSynchrone((IGroupePersistantIndirect)gpModele,
                                         EnumEnregistrerArgs.CompletBinaire);

                IdentifiantConnexion identifiant = new IdentifiantConnexion();
                if (!gpIdentifiantConnexion.IsEmpty())
                {
                    identifiant.ChargerSynchrone((IGroupePersistantIndirect)gpIdentifiantConnexion,
                                EnumEnregistrerArgs.CompletBinaire);
                }

                RetourAvecErreur retour = InitialiserRequeteCore(gestionnaireFichier,
                                                                identifiant, _modele);
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        #region private methods
        private RetourAvecErreur InitialiserRequeteCore(GestionnaireFichierSource gestionnaireFichier,
                                                        IIdentifiantConnexion identifiant, ModeleFichier modele)
        {
            // A new engine replaces the field. It receives the configuration, file manager,
            // identifier, and the model's name, unique data folder name and timeout.
            _interpreteurRequete = new ExcelExecutionEngine(gestionnaireFichier.Configuration, gestionnaireFichier, identifiant
                                                                 , modele.Nom, modele.GetNomDossierDataUnique(), modele.GetTimeOut());
            _interpreteurRequete.InitialiserRequete();
            return RetourAvecErreur.OperationReussie;
        }
        #endregion
        /// <summary>
        /// Recupere les données préchargées depuis le cache
        /// </summary>
        public RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
        {
            try
            {
                // Returns the engine's cached rows as a list of rows of cell values.
                return _interpreteurRequete.GetTableDonneeDepuisCache();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<List<object>>>(ex);
            }
        }
        #endregion

        /// <summary>
        /// Ferme le requeteur
        /// </summary>
        public RetourAvecErreur FermerConnexion()
        {
            try
            {
                // The engine is set to Annule before Dispose, so a generation in progress sees the
                // cancellation first. The null-conditional calls make a close before
                // initialisation, or a second close, do nothing.
                _interpreteurRequete?.SetEtatExecutionGenerationEnregistrement(EnumEtatExecution.Annule);
                _interpreteurRequete?.Dispose();
                // Clearing both fields makes any later call, such as the one from the finalizer,
                // skip the release.
                _interpreteurRequete = null;

                _enumeratorPage?.Dispose();
                _enumeratorPage = null;
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        #region RequeteurWebServiceExcelSimple
        /// <summary>
        /// Compte le nombre de lignes
        /// </summary>
        public RetourAvecErreur<int> CountValeur()
        {
            // Needs an initialised engine. There is no try here, so an engine exception reaches
            // the caller.
            return _interpreteurRequete.CountValeur();
        }

        /// <summary>
        /// Recupère le nom des colonnes
        /// </summary>
        public RetourAvecErreur<List<string>> Colonnes()
        {
            try
            {
                // The engine's first record supplies the column names, which are wrapped as a
                // successful result.
                return RetourAvecErreurHelper.Create(_interpreteurRequete.GetFirstEnregistrement());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<string>>(ex);
            }
        }

        /// <summary>
        /// Recupere les zones ou les feuilles
        /// </summary>
        public RetourAvecErreur<List<Zone>> GetFeuillesEtZones(bool isUniquementZone)
        {
            try
            {
                // The flag is passed unchanged to the engine, which decides what the list holds.
                return _interpreteurRequete.GetListeFeuillesZones(isUniquementZone);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<Zone>>(ex);
            }
        }

        /// <summary>
        /// Recupere la première valeur d'une zone
        /// </summary>
        /// <returns>liste des champs sous forme d'enregistrement</returns>
        public RetourAvecErreur<List<object>> RecupererValeursZone(string nomZone)
        {
            try
            {
                // Calls the engine overload that takes a zone name and returns that zone's values,
                // not a list of zones.
                return _interpreteurRequete.GetListeFeuillesZones(nomZone);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<object>>(ex);
            }
        }

        /// <summary>
        /// Recupère si la feuille existe
        /// </summary>

        public RetourAvecErreur IsFeuilleExiste(string nomFeuille)
        {
            try
            {
                // ToRetourAvecErreur keeps only the success or error state of the engine's answer
                // and drops its value.
                return _interpreteurRequete.GetIsFeuilleExiste(nomFeuille).ToRetourAvecErreur();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Recupere le tableau de donnée depuis soit le fichier soit le cache  
        /// </summary>
        /// <returns>Tableau de donnée retourner formater pour Tabulator</returns>
        public RetourAvecErreur<InfoGetDonneesExcel> GetDonnees(string cheminCellule, int noPremiereLigne)
        {
            try
            {
                // A failed read is converted to the Excel result type with its errors kept.
                RetourAvecErreur<InfoGetDonnees> infoDonnee = _interpreteurRequete.GetTableDonnee();
                if (!infoDonnee.IsOperationReussie)
                {
                    return infoDonnee.ToRetour<InfoGetDonneesExcel>();
                }

                // The engine's result must really be an InfoGetDonneesExcel. If it is not, the
                // cast throws and the catch returns an error result.
                return new RetourAvecErreur<InfoGetDonneesExcel>((InfoGetDonneesExcel)infoDonnee.Retour);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfoGetDonneesExcel>(ex);
            }
        }

        /// <summary>
        /// Crée le groupe persistant  des champs sources ( Colonne )
        /// </summary>
        public RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
        {
            try
            {
                // The engine reads the columns from the given table group. A failure is passed on
                // with its errors, retyped for the binary group result.
                RetourAvecErreur<List<Champ>> champs = _interpreteurRequete.GetColonnes(gTable);
                if (!champs.IsOperationReussie)
                {
                    return champs.ToRetour<GroupePersistantBinaire>();
                }
                // Source columns are saved in a dictionary group under the key the client reads
                // (Table.Champs) and sent back as a binary group.
                GroupePersistantDico gChampsSource = new GroupePersistantDico(EnumProprieteSource.ChampSource.ToString());
                gChampsSource.AjouterFromList(EnumEnregistrerArgs.CompletBinaire, champs.Retour, nameof(Table.Champs));
                return RetourAvecErreurHelper.Create(gChampsSource.ToGroupePersistantBinaire());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return new RetourAvecErreur<GroupePersistantBinaire>(ex);
            }
        }

        /// <summary>
        /// Indique si le fichier est le meme que celui de de d'origine
        /// </summary>
        public RetourAvecErreur<bool> IsFichierSourceIdentique()
        {
            try
            {
                // Compares against the model kept by the last initialisation, so _modele must
                // already be set.
                return RetourAvecErreurHelper.Create(_interpreteurRequete.GetIsFichierSourceIdentique(_modele));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        /// <summary>
        /// Indique si le service est connectable
        /// </summary>
        public async Task<IRetourAvecErreur> TesterConnexion()
        {
            // Awaits the engine's lookup of the absolute connection path and returns that result
            // as the test outcome.
            return await _interpreteurRequete.GetCheminAbsoluConnexion();
        }
        #endregion
        #region IEnumerableSimple
        public RetourAvecErreur<bool> MoveNext()
        {
            try
            {
                // Advances to the next page; false means no page remains. Needs the enumerator set
                // by InitialiserRequete.
                return RetourAvecErreurHelper.Create(_enumeratorPage.MoveNext());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        public RetourAvecErreur Reset()
        {
            try
            {
                // Any exception from the enumerator's Reset is logged and returned as an error
                // result.
                _enumeratorPage.Reset();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
        {
            try
            {
                // Returns the page at the current position; as with any enumerator, MoveNext must
                // have returned true first.
                return RetourAvecErreurHelper.Create(_enumeratorPage.Current);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>>(ex);
            }
        }
        #endregion
    }
}
