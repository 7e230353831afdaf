using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyData.BI.Persistance.Classe
{
    public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
    {
#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Copies every setting of source into target when a model is imported over an existing
        /// one. Source is altered along the way: heritage levels of its rights and ETL settings are
        /// raised, and its objects are shared into target rather than copied.
        /// </summary>
        private void CopyModeleConfiguration(ProjetData projetData, Modele source, Modele target)
        {

            target.Nom = source.Nom;
            target.Description = source.Description;
            target.IsDistinct = source.IsDistinct;
            target.IsInclureSourceETL = source.IsInclureSourceETL;
            target.ChargementETL = source.ChargementETL;

            // Étape 4: Copie de l'objet Obsolescence :
            var oldObsolescence = target.Obsolescence;
            // Target now shares the source's Obsolescence object, so raising its heritage below
            // also raises it on source.
            target.Obsolescence = source.Obsolescence;

            // An obsolete source wins. Otherwise an obsolescence the target set itself, one whose
            // heritage is still modifiable, is restored so that importing does not clear it.
            if (target.Obsolescence.IsObsolete)
            {
                target.Obsolescence.Heritage.AugmenterHeritage();
            }
            else if (oldObsolescence.IsObsolete && oldObsolescence.Heritage.IsItemModifiable)
            {
                target.Obsolescence = oldObsolescence;
            }

            // Étape 5 :  Copie des droits :
            foreach (var droitUtilisateur in target.Droit.DroitUtilisateursBase.Where(ItemDroitUtilisateurBase => ItemDroitUtilisateurBase.Heritage.IsItemModifiable).ToList())
            {
                target.Droit.DroitUtilisateursBase.Remove(droitUtilisateur);
            }

            // Raised before AddRange, so the added rights carry the higher level in target as
            // well.
            source.Droit.DroitUtilisateursBase.ForEach(x => { x.Heritage.AugmenterHeritage(); });

            // Ajoute les droits modifié dans la liste des IteamdroitUtilisateurs de target :
            target.Droit.DroitUtilisateursBase.AddRange(source.Droit.DroitUtilisateursBase);

            //Etape 6 : Copie des configurations ETL:
            source.ConfigurationETL.IsTimeOutConnexion.Heritage.AugmenterHeritage();
            source.ConfigurationETL.IsFermerConnexion.Heritage.AugmenterHeritage();
            source.ConfigurationETL.IsTolererdErreurETL.Heritage.AugmenterHeritage();
            source.ConfigurationETL.TimeOut.Heritage.AugmenterHeritage();

            // A source value wins only when its heritage level, already raised by one, is not
            // above the target's level; a target value at a lower level is kept. Example: source
            // at 1 becomes 2; a target at 3 takes it, a target at 1 keeps its own.
            if (source.ConfigurationETL.IsTimeOutConnexion.Heritage.GetNiveauHeritage() <=
                target.ConfigurationETL.IsTimeOutConnexion.Heritage.GetNiveauHeritage())
            {
                target.ConfigurationETL.IsTimeOutConnexion = source.ConfigurationETL.IsTimeOutConnexion;
            }

            if (source.ConfigurationETL.IsFermerConnexion.Heritage.GetNiveauHeritage() <=
                target.ConfigurationETL.IsFermerConnexion.Heritage.GetNiveauHeritage())
            {
                target.ConfigurationETL.IsFermerConnexion = source.ConfigurationETL.IsFermerConnexion;
            }

            if (source.ConfigurationETL.IsTolererdErreurETL.Heritage.GetNiveauHeritage() <=
                target.ConfigurationETL.IsTolererdErreurETL.Heritage.GetNiveauHeritage())
            {
                target.ConfigurationETL.IsTolererdErreurETL = source.ConfigurationETL.IsTolererdErreurETL;
            }

            if (source.ConfigurationETL.TimeOut.Heritage.GetNiveauHeritage() <=
                target.ConfigurationETL.TimeOut.Heritage.GetNiveauHeritage())
            {
                target.ConfigurationETL.TimeOut = source.ConfigurationETL.TimeOut;
            }

            //Copie des paramètres destination ETL:
            var destinationETL = source.ConfigurationETL.DestinationETL.Cloner();
            if (destinationETL is DestinationETLDW destinationETLDW)
            {
                if (target.ConfigurationETL.DestinationETL is DestinationETLDW destinationETLDWTarget)
                {
                    destinationETLDW.IsNomTableSQLDynamique.Heritage.AugmenterHeritage();
                    destinationETLDW.NomTableSQL.Heritage.AugmenterHeritage();
                    destinationETLDW.IsConserverIndex.Heritage.AugmenterHeritage();

                    // The comparison is the reverse of the ETL flags above: here the target value
                    // is kept when the source level is strictly higher.
                    if (destinationETLDW.IsNomTableSQLDynamique.Heritage.GetNiveauHeritage() >
                        destinationETLDWTarget.IsNomTableSQLDynamique.Heritage.GetNiveauHeritage())
                    {
                        destinationETLDW.IsNomTableSQLDynamique =
                            destinationETLDWTarget.IsNomTableSQLDynamique;
                    }

                    // A target table name found in ExcludedTableNames is never taken back, so the
                    // source name is used even when its level is higher.
                    var donneeNotVerouilled =
                        !ExcludedTableNames.Contains(
                            destinationETLDWTarget.NomTableSQL.Valeur);

                    if (destinationETLDW.NomTableSQL.Heritage.GetNiveauHeritage() >
                        destinationETLDWTarget.NomTableSQL.Heritage.GetNiveauHeritage() && donneeNotVerouilled)
                    {
                        destinationETLDW.NomTableSQL =
                            destinationETLDWTarget.NomTableSQL;
                    }


                    if (destinationETLDW.IsConserverIndex.Heritage.GetNiveauHeritage() >
                        destinationETLDWTarget.IsConserverIndex.Heritage.GetNiveauHeritage())
                    {
                        destinationETLDW.IsConserverIndex = destinationETLDWTarget.IsConserverIndex;
                    }
                }
            }

            target.ConfigurationETL.DestinationETL = destinationETL;

            source.ConfigurationETL.ModeInsertion.Heritage.AugmenterHeritage();

            // Unlike the destination, ModeInsertion is cloned only when it is taken, so target
            // never shares it with source.
            if (source.ConfigurationETL.ModeInsertion.Heritage.GetNiveauHeritage() <=
                target.ConfigurationETL.ModeInsertion.Heritage.GetNiveauHeritage())
            {
                target.ConfigurationETL.ModeInsertion =
                    source.ConfigurationETL.ModeInsertion.Cloner();
            }

            //Copie configuration du fichier :
            if (source is ModeleFichier sourceModelFile && sourceModelFile.Configuration.TypeAcces == EnumAcces.Fichier)
            {
                var saveConfig = sourceModelFile.Configuration;
                var curentConfig = ((ModeleFichier)target).Configuration;
                saveConfig.Heritage.AugmenterHeritage();

                // Opposite direction from the ETL flags: the source configuration is taken when
                // the target level is at least the raised source level.
                if (curentConfig.Heritage.GetNiveauHeritage() >= saveConfig.Heritage.GetNiveauHeritage())
                {

                    curentConfig.StructureFichier = saveConfig.StructureFichier;
                    curentConfig.AccesFichier = saveConfig.AccesFichier;
                    curentConfig.TypeAcces = saveConfig.TypeAcces;
                }
            }

            //Copie accés webservice WEB :
            if (source is ModeleFichier { Configuration.TypeAcces: EnumAcces.Web } modeleFichier)
            {
                var savedAccesWebService = (AccesWebServiceModele)modeleFichier.Configuration.AccesFichier;
                var currentAccesWebService = (AccesWebServiceModele)((ModeleFichier)target).Configuration.AccesFichier;

                // An empty or null source URL or offset name never overwrites the target one. The
                // other pagination fields are copied even when empty.
                if (!string.IsNullOrEmpty(savedAccesWebService.SuffixeURLDonnees.URL) && currentAccesWebService.SuffixeURLDonnees.URL != savedAccesWebService.SuffixeURLDonnees.URL)
                {
                    currentAccesWebService.SuffixeURLDonnees = savedAccesWebService.SuffixeURLDonnees;
                }

                if (!string.IsNullOrEmpty(savedAccesWebService.PaginationNomOffset) &&
                    currentAccesWebService.PaginationNomOffset != savedAccesWebService.PaginationNomOffset)
                {
                    currentAccesWebService.PaginationNomOffset =
                        savedAccesWebService.PaginationNomOffset;
                }

                if (savedAccesWebService.MethodePagination !=
                    currentAccesWebService.MethodePagination)
                {
                    currentAccesWebService.MethodePagination =
                        savedAccesWebService.MethodePagination;
                }

                if (savedAccesWebService.PaginationIsUtiliserOffsetPremierAppel !=
                    currentAccesWebService.PaginationIsUtiliserOffsetPremierAppel)
                {
                    currentAccesWebService.PaginationIsUtiliserOffsetPremierAppel =
                        savedAccesWebService.PaginationIsUtiliserOffsetPremierAppel;
                }

                if (currentAccesWebService.PaginationValeurOffset !=
                    savedAccesWebService.PaginationValeurOffset)
                {
                    currentAccesWebService.PaginationValeurOffset =
                        savedAccesWebService.PaginationValeurOffset;
                }

                if (savedAccesWebService.TypePagination !=
                    currentAccesWebService.TypePagination)
                {
                    currentAccesWebService.TypePagination =
                        savedAccesWebService.TypePagination;
                }

                if (savedAccesWebService.ValeurInitialeWebService !=
                    currentAccesWebService.ValeurInitialeWebService)
                {
                    currentAccesWebService.ValeurInitialeWebService =
                        savedAccesWebService.ValeurInitialeWebService;
                }

                if (savedAccesWebService.UrlSuivanteProprieteNom != currentAccesWebService.UrlSuivanteProprieteNom)
                {
                    currentAccesWebService.UrlSuivanteProprieteNom =
                        savedAccesWebService.UrlSuivanteProprieteNom;
                }

                // Repeat parameters are appended without checking the target list, so importing
                // the same model twice adds them twice.
                if (!ReferenceEquals(currentAccesWebService.SuffixeURLDonnees, savedAccesWebService.SuffixeURLDonnees))
                {
                    foreach (var parameterRepeat in savedAccesWebService.SuffixeURLDonnees.Parametres.Where(parameterRepeat => parameterRepeat.IsRepeat))
                    {
                        currentAccesWebService.SuffixeURLDonnees.Parametres.Add(
                            parameterRepeat);
                    }
                }
            }

            //Copie des paramètres webser rest :
            if (source is ModeleRest sourceModelRest)
            {
                if (target is ModeleRest modelRest)
                {
                    modelRest.ComplementURL = sourceModelRest.ComplementURL;
                    modelRest.Format = sourceModelRest.Format;
                    modelRest.IsRsdModeAuto = sourceModelRest.IsRsdModeAuto;
                    modelRest.TypePagination = sourceModelRest.TypePagination;
                    modelRest.Pageoffsetparam = sourceModelRest.Pageoffsetparam;
                    modelRest.Pagesizeparam = sourceModelRest.Pagesizeparam;
                    modelRest.Pagenumberparam = sourceModelRest.Pagenumberparam;
                    modelRest.Pagesize = sourceModelRest.Pagesize;
                    modelRest.Pageurlpath = sourceModelRest.Pageurlpath;
                    modelRest.ParametresConnexionsString = sourceModelRest.ParametresConnexionsString;
                    modelRest.ParametreSupplementaireConnecString = sourceModelRest.ParametreSupplementaireConnecString;
                    modelRest.ListRsd = sourceModelRest.ListRsd;
                    modelRest.ParametrePaginationPersonnalise = sourceModelRest.ParametrePaginationPersonnalise;
                }
            }

            // Contrôle s'il s'agit d'une opération d'écrasement :
            var modelAffected = new List<Modele>();

            // Linked models are collected only when the identifier changes. They must be gathered
            // before SetIdentifiant, while their tables still point to oldId.
            if (target.Identifiant != source.Identifiant)
            {
                // Récupération de la liste des modèles qui utilisent ce modèle :
                modelAffected = projetData.EnumererArbreModele().Where(model => model.EstLieAUnModeleDW).Where(model => model.Tables.OfType<TableDW>().FirstOrDefault(table => table.IsLieModeleSource) != null).ToList();
            }

            //Remplace les identifiants du modèle à remplacer par les identifiants du modèle source :

            var oldId = target.Identifiant;

            ((IIdentifiableModifiable)target).SetIdentifiant(source.Identifiant);
            // Runs after the identifier swap, so tables, fields, joins and filters are imported
            // under the source identifier.
            ImportDestinationFields(projetData, source, target);
            ImportModeleTables(source, target);
            CopyModeleChamps(source, target);
            CopyModeleJointuresAndRequetes(source, target);

            target.FiltreWhere = SynchroFiltresWhereParEcrasementVerrouilled(source.FiltreWhere, target.FiltreWhere, target);

            // Filters come from a clone of source, so each one is bound again to the fields of
            // target.
            foreach (var filtre in target.FiltreWhere.Enumerer().OfType<Filtre>())
            {
                target.ReAffecterChampFiltre(filtre);
            }

            SynchroFiltresHaving(source, target);

            //Remplace les identifiants pour tous les modèles impactés :
            foreach (var modele in modelAffected)
            {
                // Only DW tables linked to the old identifier are repointed, and each model is
                // then flagged as modified.
                foreach (var table in modele.Tables.OfType<TableDW>().Where(table => table.IsLieModeleSource && table.IdModeleSource == oldId))
                {
                    table.SetLienModeleSource(target);
                }

                modele.IsModified = true;
            }

            target.InfoExtension.IsCreeParClient = false;
        }
#endif

#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Replaces the HAVING tree with a clone of the source tree. Filters already in target,
        /// except the one with no parent, are reinserted at the front of their former group, or at
        /// the root if that group no longer exists.
        /// </summary>
        private static void SynchroFiltresHaving(Modele source, Modele target)
        {
            List<FiltreBase> listFiltreGroupeHaving =
                target.FiltreHaving.
                    Enumerer().
                    ToList();

            // The filter with no parent is the root group, so it is excluded from the reinsertion.
            FiltreBase defaultFiltreGroup = listFiltreGroupeHaving.
                FirstOrDefault(x => x.ParentGroupType == EnumTypeParentGroupeFiltre.AucunParent);

            if (defaultFiltreGroup != null)
            {
                listFiltreGroupeHaving =
                    listFiltreGroupeHaving.
                        Sauf(defaultFiltreGroup).
                        ToList();
            }

            var newFiltreLocal = source.FiltreHaving.Cloner();

            // Fresh Guids keep the cloned filters from colliding with the kept target filters.
            newFiltreLocal.Enumerer().ForEach(x => { x.Identifiant = Guid.NewGuid(); });

            target.FiltreHaving = newFiltreLocal;
            ;

            foreach (var filtreBase in listFiltreGroupeHaving)
            {
                if (filtreBase is FiltreGroupe filterGroupLocat)
                {
                    // A kept group is emptied, because its children are reinserted on their own as
                    // they are enumerated.
                    filterGroupLocat.Liste.Clear();
                }

                FiltreGroupe target_parent = null;

                if (filtreBase.Parent != null)
                {
                    target_parent = target.FiltreHaving.Enumerer().OfType<FiltreGroupe>().
                        GetByIdentifiant(filtreBase.Parent.Identifiant);
                }

                if (target_parent == null)
                {
                    target_parent = target_parent = target.FiltreHaving;
                }

                filtreBase.Parent = target_parent;

                target_parent.Liste.Insert(0, filtreBase);
            }

            var listFiltreHaving = target.FiltreHaving.Enumerer().ToList();

            // Filters whose parent is in partial use keep their identifier even when it is
            // duplicated.
            foreach (var filtreBase in listFiltreHaving.Where(filter => !filter.FiltreParentIsPartiTresUtilisation))
            {
                if (listFiltreHaving.Sauf(filtreBase).Any(x => x.Identifiant == filtreBase.Identifiant))
                {
                    ((IGenerateurIdentifiant<FiltreBase>)target).GenererEtModifierId(filtreBase);
                }
            }

            foreach (var filtre in target.FiltreHaving.Enumerer().OfType<Filtre>())
            {
                target.ReAffecterChampFiltre(filtre);
            }
        }
#endif

#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Synchronise l'arbre des filtres :
        /// 1. Synchronise aussi les filtres verrouillés qui sont des filtres tronqués.
        /// 2. Synchronise les filtres verrouillé que dans les filtres complets.
        /// </summary>
        public static FiltreGroupe SynchroFiltresWhereParEcrasementVerrouilled(FiltreGroupe newItem, FiltreGroupe oldItem, IGenerateurIdentifiant<FiltreBase> generateurIdentifiant)
        {
            #region Copie les filtres verrouillés :

            // Récupère la liste des filtres verrouillés :
            var listFiltreLocked = oldItem.EnumererEnfants().Where(x => x.IsItemLockedInFiltreParent).ToList();

            //Ecrase les filtres par les nouveaux :
            var newItemGroupeClone = newItem.Cloner();

            //Affecte de nouveaux identifiants pour être sûr des conflits d'identifiants :
            newItemGroupeClone.Enumerer().ForEach(x => { x.Identifiant = Guid.NewGuid(); });

            //remplace dans la construction :
            oldItem = newItemGroupeClone;

            #region Réintègre la liste des filtres VERROUILLÉ :

            foreach (var filtre in listFiltreLocked)
            {
                //Filter à réintégrer :

                FiltreGroupe newParent = null;

                if (filtre is FiltreGroupe filterGroupLocat)
                {
                    filterGroupLocat.Liste.Clear();
                }

                if (filtre.Parent != null)
                {
                    newParent = oldItem.Enumerer().OfType<FiltreGroupe>().
                        GetByIdentifiant(filtre.Parent.Identifiant);
                }

                if (newParent == null)
                {
                    newParent = oldItem;
                }

                filtre.Parent = newParent;

                // Insert(0) inverts the order: the last filter reinserted into a group ends up
                // first.
                newParent.Liste.Insert(0, filtre);
            }

            #endregion
            #endregion

            #region Régénère les identifiants en double des filtres complets :

            var listFiltre = oldItem.EnumererEnfants().ToList();

            // Truncated filters keep their identifier; complete filters that share an identifier
            // with any other filter receive a new one.
            var listFiltreWithoutFiltreLocked = listFiltre.Where(x => !x.IsFiltreTronque).ToList();
            foreach (var filtre in listFiltreWithoutFiltreLocked)
            {
                var isDuplicateIdentifiant = listFiltre.Sauf(filtre).Any(x => x.Identifiant == filtre.Identifiant);

                if (isDuplicateIdentifiant)
                {
                    generateurIdentifiant.GenererEtModifierId(filtre);
                }
            }
            #endregion

            return oldItem;
        }
#endif
    }
}
