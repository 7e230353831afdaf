/*
 * Wraps a FileExecutor built from a web-service connection so its operations can be called through
 * this service. Every operation returns a result object that carries any error, instead of
 * throwing. InitialiserRequete or InitialiserRequetePourConfiguration must run first: each loads
 * the model and the connection from binary persisted groups and builds the executor. Only
 * InitialiserRequete also loads records and keeps a page enumerator, which MoveNext, Reset and
 * Current then walk. Most methods log a caught exception through Journal and return it as a failed
 * result. FermerConnexion resets the executor's state, then disposes and clears both the executor
 * and the enumerator; the finalizer calls it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.BI.BI.MyEnum;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class RequeteurWebService : IRequeteurWebServiceSimple, IEnumerableSimple
    {
        /// <summary>
        /// Created by InitialiserRequeteKernel and set back to null by FermerConnexion. Until
        /// initialization, methods that use it fail with a NullReferenceException; methods with a
        /// try block return it as a failed result.
        /// </summary>
        private FileExecutor _requeteurKernel;

        /// <summary>
        /// Replaced on each initialization. It must be loaded before InitialiserRequeteKernel runs,
        /// because the executor reads its timeout from it.
        /// </summary>
        private ConnexionWebService _connexion;

        /// <summary>
        /// Set only by InitialiserRequete. MoveNext, Reset and Current read it, so they fail until
        /// that method has succeeded.
        /// </summary>
        private System.Collections.Generic.IEnumerator<Page<RetourAvecListErreur<Enregistrement>>> _enumerator;

        public RequeteurWebService()
        {
        }

        /// <summary>
        /// Releases the executor and the enumerator if the caller never closed them.
        /// FermerConnexion catches its own exceptions, so the finalizer does not throw through it.
        /// </summary>
        ~RequeteurWebService()
        {
            FermerConnexion();
        }

        public string GetVersion()
        {
            return Editeur.VersionComplete;
        }

        /// <summary>
        /// Passes the state straight to the executor. Before initialization the null executor makes
        /// this return a failed result.
        /// </summary>
        public RetourAvecErreur SetEtatExecutionGenerationEnregistrementDepuisTexte(EnumEtatExecution etatExecution)
        {
            try
            {
                _requeteurKernel.SetEtat(etatExecution);

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur(e);
            }
        }

        /// <summary>
        /// Builds the model, the connection and the destination fields, then the executor, then
        /// loads the records and keeps an enumerator over their pages.
        /// </summary>
        public RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpModele, GroupePersistantBinaire gpConnexion, List<GroupePersistantBinaire> champsDestination)
        {
            // These loading steps run before the try block. An exception while loading the model,
            // the connection or a field therefore reaches the caller directly, without being
            // logged.
            _modeleFichier = new ModeleFichier(string.Empty, null, new ConfigurationFichier(), EnumTypeModele.WebService, false);
            _modeleFichier.Charger(gpModele, EnumEnregistrerArgs.Como, false);

            _connexion = new ConnexionWebService(string.Empty, null);
            _connexion.Charger(gpConnexion, EnumEnregistrerArgs.Como, false);

            var champs = new List<Champ>();

            foreach (GroupePersistantBinaire champsDestinationTmp in champsDestination)
            {
                // Each field is bound to the model just loaded. OwnerChargementFini is called
                // before the field is added to the list passed to LoadEnregistrements.
                var champDestinationTmp = new Champ(_modeleFichier);
                champDestinationTmp.Charger(champsDestinationTmp, EnumEnregistrerArgs.Como, false);
                champDestinationTmp.OwnerChargementFini(false);
                champs.Add(champDestinationTmp);
            }

            // In the code shown, InitialiserRequeteKernel returns success unless it throws, so the
            // check below only passes control on.
            RetourAvecErreur retour = InitialiserRequeteKernel(_modeleFichier);

            try
            {
                if (retour.IsOperationReussie == false)
                {
                    return retour;
                }

                RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retourChamps = _requeteurKernel.LoadEnregistrements(_modeleFichier, champs);

                if (retourChamps.IsOperationReussie == false)
                {
                    return retourChamps.ToRetourAvecErreur();
                }

                // Records are grouped into pages. As with any enumerator, MoveNext must return
                // true before Current gives a page.
                _enumerator = retourChamps.Retour.AsEnumerablePage().GetEnumerator();

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur(e);
            }
        }

        /// <summary>
        /// Does the same model, connection and executor setup as InitialiserRequete, but loads no
        /// records and leaves _enumerator as it was. Unlike that method, all the loading happens
        /// inside the try block.
        /// </summary>
        public RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpModele, GroupePersistantBinaire gpConnexion, List<GroupePersistantBinaire> champsDestination)
        {
            try
            {
                _modeleFichier = new ModeleFichier(string.Empty, null, new ConfigurationFichier(), EnumTypeModele.WebService, false);
                _modeleFichier.Charger(gpModele, EnumEnregistrerArgs.Como, false);

                _connexion = new ConnexionWebService(string.Empty, null);
                _connexion.Charger(gpConnexion, EnumEnregistrerArgs.Como, false);

                RetourAvecErreur retour = InitialiserRequeteKernel(_modeleFichier);

                return retour;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur(e);
            }
        }

        public RetourAvecErreur<TokenOAuth> GetTokensOAuth2()
        {
            try
            {
                return _requeteurKernel.GetTokensOAuth2();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<TokenOAuth>(e);
            }
        }

        /// <summary>
        /// When the model has a Configuration, the executor also gets that configuration, the model
        /// name and its unique data folder name. Otherwise it gets only the connection and its
        /// timeout. ResetEtat puts the new executor into its starting state before it is used.
        /// </summary>
        private RetourAvecErreur InitialiserRequeteKernel(ModeleFichier modele)
        {
            if (modele.Configuration != null)
            {
                _requeteurKernel = new FileExecutor(
                    modele.Configuration,
                    null,
                    _connexion,
                    null,
                    modele.Nom,
                    modele.GetNomDossierDataUnique(),
                    _connexion.GetTimeOut());
            }
            else
            {
                _requeteurKernel = new FileExecutor(null, null, _connexion, null, null, null, _connexion.GetTimeOut());
            }

            _requeteurKernel.ResetEtat();

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Returns the executor's response text together with a flag saying whether
        /// TraitementXMLJson detects it as JSON. A failure from the executor is passed on with its
        /// errors.
        /// </summary>
        public RetourAvecErreur<Tuple<string, bool>> GetTexteRetour()
        {
            try
            {
                RetourAvecErreur<string> retour = _requeteurKernel.GetTexteRetour();

                if (retour.IsOperationReussie == false)
                {
                    return retour.ToRetour<Tuple<string, bool>>();
                }

                return Tuple.Create(retour.Retour, TraitementXMLJson.IsJsonText(retour.Retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return new RetourAvecErreur<Tuple<string, bool>>(ex);
            }
        }

        /// <summary>
        /// Has no try block, so a call before initialization throws to the caller instead of
        /// returning a failed result.
        /// </summary>
        public Task<IRetourAvecErreur> TesterConnexion()
        {
            return _requeteurKernel.TesterConnexion();
        }

        public RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
        {
            try
            {
                return _requeteurKernel.GetRows();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<List<List<object>>>(e);
            }
        }

        /// <summary>
        /// Clears the state before disposing. The fields are set to null, so a second call, such as
        /// the finalizer after an explicit close, finds nothing left to release.
        /// </summary>
        public RetourAvecErreur FermerConnexion()
        {
            try
            {
                _requeteurKernel?.SetEtat(EnumEtatExecution.Aucun);

                _requeteurKernel?.Dispose();
                _requeteurKernel = null;

                _enumerator?.Dispose();
                _enumerator = null;

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur(e);
            }
        }

        /// <summary>
        /// Has no try block, so it throws when the executor is not yet built.
        /// </summary>
        public RetourAvecErreur<int> CountValeur()
        {
            return _requeteurKernel.GetCount();
        }

        /// <summary>
        /// Calls LoadChamps with no table and keeps only the field names. If the load gives no
        /// list, the names are null and the status is kept.
        /// </summary>
        public RetourAvecErreur<List<string>> Colonnes()
        {
            try
            {
                RetourAvecErreur<List<Champ>> retour = _requeteurKernel.LoadChamps(null);

                return retour.ToRetour(retour.Retour?.Select(c => c.Nom).ToList());
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<List<string>>(e);
            }
        }

        /// <summary>
        /// Expects the executor's processor to be a TraitementXMLJson. Any other type raises an
        /// InvalidCastException, which is logged and returned as a failed result.
        /// </summary>
        public RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay)
        {
            try
            {
                return ((TraitementXMLJson)_requeteurKernel.GetProcessor()).ReadTableInfo(nbRowsToDisplay);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<InfoGetDonnees>(e);
            }
        }

        /// <summary>
        /// Wraps the validation result of the current model into a success result holding that
        /// bool.
        /// </summary>
        public RetourAvecErreur<bool> IsFichierSourceIdentique()
        {
            try
            {
                return _requeteurKernel.ValiderModele(_modeleFichier).Create();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<bool>(e);
            }
        }
        /// <summary>
        /// Loads the fields of the given table and stores them in a dictionary group under the key
        /// named after Table.Champs. The group is then returned in binary form. A failed load is
        /// passed on without building the group.
        /// </summary>
        public RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
        {
            try
            {
                RetourAvecErreur<List<Champ>> retour = _requeteurKernel.LoadChamps(gTable);

                if (retour.IsOperationReussie == false)
                {
                    return retour.ToRetour<GroupePersistantBinaire>();
                }

                var gb = new GroupePersistantDico(string.Empty);
                gb.AjouterFromList(EnumEnregistrerArgs.Como, retour.Retour, nameof(Table.Champs));

                return gb.ToGroupePersistantBinaire().Create();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<GroupePersistantBinaire>(e);
            }
        }

        /// <summary>
        /// Advances to the next page; the result holds false once the pages run out.
        /// </summary>
        public RetourAvecErreur<bool> MoveNext()
        {
            try
            {
                return _enumerator.MoveNext().Create();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<bool>(e);
            }
        }

        /// <summary>
        /// Delegates to the enumerator; any exception it raises on Reset is logged and returned.
        /// </summary>
        public RetourAvecErreur Reset()
        {
            try
            {
                _enumerator.Reset();

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur(e);
            }
        }

        /// <summary>
        /// Gives the page at the enumerator's current position, so it depends on a prior MoveNext
        /// that returned true.
        /// </summary>
        public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
        {
            try
            {
                return _enumerator.Current.Create();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);

                return new RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>>(e);
            }
        }
    }
}
