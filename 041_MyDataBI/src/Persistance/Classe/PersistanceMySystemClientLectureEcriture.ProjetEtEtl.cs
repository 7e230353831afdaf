using MyData.BI.Classe;
using MyData.BI.Persistance.Interface;
using MyData.BI.Serialisation.Old;
using MyPersistance.FW.Serialisation.Old;
using MyData.BI.Service.Streaming;
using MyData.BI.Tool.Specifique;
using MyData.Data.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Persistance.MyEnum.Binding;
using MyKernel.BI.Serialisation.Old;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.Classe.Systeme;
using MyKernel.Interface;
using MyKernel.BI.Helpers.Wrapper.Extension;
using MyKernel.BI.Moteur;
using MyKernel.FW.Moteur;
using MyKernel.FW.Serialisation;
using MyPersistance.FW.Serialisation;
using MyKernel.BI.Serialisation;
using System;
using System.Collections.Generic;
using MyDatabase.Interface;
using MyDatabase.Helper;
using MyKernel.BI.Persistance.MyEnum.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.Bi.Serialisation;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Helpers;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using System.Linq;
using MyIdentity.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Serialisation.Identity;
using MyTranslation.FW.Interface;
using System.Threading.Tasks;
using MyKernel.BI.Service.Persistance.Identity;
using MyKernel.FW.Classe;
using System.ComponentModel.Design.Serialization;
using MyKernel.FW.Helpers;
using MyFile.Data.Classe;
using MyCardex.Helper;
using MyResource;
using MyFile.Data.Tool.Export;

namespace MyData.BI.Persistance.Classe
{
    public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
    {
        #region Méthodes "Projet"

        public IRetourAvecErreur ImporterDossiersPublied(ProjetData projet)
        {
            var retGroupeAPush = _ServicePersistanceMySystem.ChargerDossiersPublied();
            if (!retGroupeAPush.IsOperationReussie)
            {
                return retGroupeAPush;
            }

            // Each published folder loaded from storage replaces the project's copy of the same
            // models. Any model in the project with a matching identifier is first removed from
            // every project folder, in whichever folder it sits. Then the folder is added, or its
            // models are appended to the existing folder with the same name. If the load returns
            // null, nothing is iterated and the call still succeeds.
            foreach (var serDossiersPublied in retGroupeAPush.Retour
                                                .ToGroupePersistantList()
                                                .OfType<GroupePersistantDico>())
            {
                var dossiersPublied = new DossierPublied(projet, null);
                dossiersPublied.Charger(serDossiersPublied);

                var identifiantModelesAGarderModeleDataWareHouse =
                    dossiersPublied.Modeles.Select(modele => modele.Identifiant);

                foreach (var identifiantModeleAGarder in identifiantModelesAGarderModeleDataWareHouse)
                {
                    foreach (var projetDossierPublied in projet.DossierPublies)
                    {
                        // ToList is needed because Modeles is changed while being walked.
                        foreach (var modeleToRemove in projetDossierPublied.Modeles.ToList())
                        {
                            if (modeleToRemove.Identifiant == identifiantModeleAGarder)
                            {
                                projetDossierPublied.Modeles.Remove(modeleToRemove);
                            }
                        }
                    }
                }
                if (projet.DossierPublies.All(dp => dp.Nom != dossiersPublied.Nom))
                {
                    projet.DossierPublies.Add(dossiersPublied);
                }
                else
                {
                    var projetDossierPublied = projet.DossierPublies.GetByNomOrDefault(dossiersPublied.Nom);
                    projetDossierPublied?.Modeles.AddRange(dossiersPublied.Modeles);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        #endregion

        #region Méthodes "ETL"

        /// <summary>
        /// When items is given, ModelesACharger and ModelesAEnlever keep only identifiers that are
        /// among those items. An empty collection clears both lists. A null collection leaves them
        /// unchanged.
        /// </summary>
        public RetourAvecErreur EnregistrerETL(ProgrammeEtl etl, IEnumerable<ItemProjetBase> items)
        {
            if (items != null)
            {
                var identifiantsItemProjetAEnvoyer = items.Select(item => item.Identifiant).ToList();
                etl.ModelesACharger.RemoveAll(identifiant => !identifiantsItemProjetAEnvoyer.Contains(identifiant));
                etl.ModelesAEnlever.RemoveAll(identifiant => !identifiantsItemProjetAEnvoyer.Contains(identifiant));
            }

            return _ServicePersistanceMySystem.EnregistrerETL(etl.Nom, etl.Identifiant, EnregistrableHelper.Enregistrer(etl));
        }

        public IRetourAvecErreur EnregistrerETLExecution(ProgrammeEtl etl)
        {
            return _ServicePersistanceMySystem.EnregistrerETLExecution(etl.Nom, etl.CreerGroupePourExecution());
        }

        public IRetourAvecErreur SupprimerETL(ProgrammeEtl etl)
        {
            // One deletion call is made per inheritance level, from 0 through GetNiveauHeritage()
            // inclusive. It stops at the first failure, and levels already deleted are left
            // deleted.
            for (var i = 0; i <= etl.InfoExtension.Heritage.GetNiveauHeritage(); i++)
            {
                var retourSuppressionModeleAvecErreur = _ServicePersistanceMySystem.SupprimerETL(etl.Nom, etl.Identifiant, i);
                if (!retourSuppressionModeleAvecErreur.IsOperationReussie)
                {
                    return retourSuppressionModeleAvecErreur;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        public IRetourAvecErreur RenommerETL(string idEtl, string ancienNom, string nouveauNom)
        {
            return _ServicePersistanceMySystem.RenommerETL(ancienNom: ancienNom, nouveauNom: nouveauNom, identifiant: idEtl);
        }

        #endregion

        #region Méthodes "ItemProjetBase"

        public IRetourAvecErreur AjouterItemProjet(ItemProjetBase item)
        {
            var groupeAEnvoyer = new GroupePersistantDico(item.Cle);
            item.Enregistrer(groupeAEnvoyer);

            // The item's name is stored under the SerHeritageSave key. At load time, the presence
            // of this key is what selects partial hydration.
            groupeAEnvoyer.AjouterValeur(item.Nom, GroupeFieldBase.Message.SerHeritageSave);

            return _ServicePersistanceMySystem.AjouterItemProjet(item.ItemProjetType,
                                                       item.Identifiant,
                                                       item.Parent?.Identifiant,
                                                       Jeton,
                                                       groupeAEnvoyer.ToGroupePersistantBinaire(),
                                                       GroupePersistantBinaire.Empty);
        }

        #endregion

#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// For each web-service file model, every inheritance level is read back before the model
        /// is deleted, because the stored data is gone once SupprimerItemProjet succeeds. The model
        /// is then re-parented under a new ConnexionWebService item and both are rehydrated from
        /// those saved groups. The first failing step returns at once, and models already migrated
        /// stay migrated.
        /// </summary>
        protected override IRetourAvecErreur MigrationConnexionWebService(Projet projet)
        {
            // ToList snapshots the matching models so that moving them between parent lists below
            // does not change the sequence being enumerated.
            foreach (var modeleFichier in projet.EnumererItemsProjetEtDataWareHouse().OfType<ModeleFichier>().Where(modele => modele.TypeConnexion == EnumTypeConnection.WebService).ToList())
            {
                var listeGroupesModele = new List<GroupePersistantDico>();

                var path = modeleFichier.GetPathDossier(false);
                // Levels run from 0 up to and including GetNiveauHeritage(), so a level of 2 reads
                // three stored versions. Failed or empty loads are skipped, not treated as errors.
                for (var i = 0; i <= modeleFichier.InfoExtension.Heritage.GetNiveauHeritage(); i++)
                {
                    var ret = _ServicePersistanceMySystem.ChargerModele(path, modeleFichier.GetNomOriginal(), i);
                    if (ret.IsOperationReussie)
                    {
                        var groupePersistant = ret.Retour;
                        if (!groupePersistant.IsEmpty())
                        {
                            listeGroupesModele.Add(groupePersistant.ToGroupePersistantDico());
                        }
                    }
                }

                // Deletion must come after all levels are read and before the model is moved, so
                // the later save does not find the old entry.
                var retourSuppression = SupprimerItemProjet(modeleFichier, modeleFichier.Nom, true);
                if (!retourSuppression.IsOperationReussie)
                {
                    return retourSuppression;
                }
                modeleFichier.Parent?.Liste.Remove(modeleFichier);
                modeleFichier.Parent!.IsModified = true;

                // The connection item takes the model's name with a fixed prefix in front, and
                // that name is kept after each Charger call below.
                var nouveauNom = StringTable.bk(2036649869) + modeleFichier.Nom;

                ConnexionWebService connexionWebServiceModeleToSave = new(nouveauNom, modeleFichier.Parent);

                connexionWebServiceModeleToSave.InitialiserItem();
                projet.GenererEtModifierId(connexionWebServiceModeleToSave, true);
                connexionWebServiceModeleToSave.IsModified = true;
                connexionWebServiceModeleToSave.IsCharged = true;
                // The order matters: the connection joins the old parent's list first, and only
                // then becomes the model's parent and holds the model.
                modeleFichier.Parent.Liste.Add(connexionWebServiceModeleToSave);
                modeleFichier.Parent = connexionWebServiceModeleToSave;
                connexionWebServiceModeleToSave.Liste.Add(modeleFichier);

                foreach (var modeleDico in listeGroupesModele)
                {
                    // The web-service connection group is taken out of the model's data and loaded
                    // into the connection item. It is put back at 219 so that the model later
                    // loads from the complete group.
                    var groupeDico = modeleDico.GetGroupeDicoAndRemove(Champ.SerConnexionWebService);
                    // A level saved with the SerHeritageSave marker is loaded without full
                    // hydration. Any other level is loaded in full.
                    var retourErreur = connexionWebServiceModeleToSave.Charger(groupeDico, hydratationFull: !modeleDico.Contains(GroupeFieldBase.Message.SerHeritageSave));
                    if (!retourErreur.IsOperationReussie)
                    {
                        return retourErreur.ToRetourAvecErreur();
                    }

                    // Charger may overwrite the name and identifier from stored data, so both are
                    // set again after each level.
                    connexionWebServiceModeleToSave.Nom = nouveauNom;
                    projet.GenererEtModifierId(connexionWebServiceModeleToSave, true);

                    modeleDico.Add(groupeDico);

                    var retourModele = modeleFichier.Charger(modeleDico, hydratationFull:  !modeleDico.Contains(GroupeFieldBase.Message.SerHeritageSave));
                    if (!retourModele.IsOperationReussie)
                    {
                        return retourModele.ToRetourAvecErreur();
                    }

                    modeleFichier.IsModified = true;
                    modeleFichier.IsCharged = true;
                }

                projet.IsModified = true;

                // The project is saved once per migrated model, so each model's move is persisted
                // before the next model starts.
                EnregistrerProjet(projet, false, false);
            }

            return RetourAvecErreur.OperationReussie;
        }
#endif

        #region GetIsFicherConfigPresent
        
        public bool GetIsFicherConfigPresent()
        {
            // This is true only when the service is the zip implementation and that implementation
            // reports a config file. Any other service gives false.
            return _ServicePersistanceMySystem is ServicePersistanceMySystemZip zip && zip.IsFichierConfigPresent;
        }
        
        #endregion

        #region ActualiserTokensConnexions

        public async Task<List<RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet)
        {
            return await _ServicePersistanceMySystem.ActualiserTokensConnexions(nomProjet);
        }

        #endregion

        #region VerifierObsolescenceElements

        public RetourAvecErreur VerifierObsolescenceElements(string nomProjet)
        {
            return _ServicePersistanceMySystem.VerifierObsolescenceElements(nomProjet);
        }

        #endregion

        #region GetFichierConfigExport

        public RetourAvecErreur<GroupePersistantBinaire> GetFichierConfigExport()
        {
            return _ServicePersistanceMySystem.GetFichierConfigExport();
        }

        #endregion

        public RetourAvecErreur MiseAJourIdentifiantModele(string nomProjet)
        {
            return _ServicePersistanceMySystem.MiseAJourIdentifiantModele(nomProjet);
        }

        public RetourAvecErreur<bool> GetModelsToUpdate(string nomProjet)
        {
            return _ServicePersistanceMySystem.GetModelsToUpdate(nomProjet);
        }

        /// <summary>
        /// The list is sorted in place and the same instance is returned, so the caller's list is
        /// reordered. The rank calculator is built from that same list before sorting.
        /// </summary>
        internal static IEnumerable<Modele> SortModelesByRank(List<Modele> modeles)
        {
            var comparer = Comparer<Modele>.Create(new ModeleRangComparer { CalculateurRang = new CalculateurRangModele(modeles) }.CompareModeles);
            modeles.Sort(comparer);
            return modeles;
        }
    }
}
