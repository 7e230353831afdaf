using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Persistance.Classe;
using MyCore.FW.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using MyException.FW.Classe;
using MyData.BI.Classe;
using MyFile.Data.Classe;
using MyTranslation.FW.Classe;
using MyTranslation.FW.Interface;
using MyTranslation.FW;
using MyTranslation.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyForm.MyEnum;
using MyCore.FW;
using MyTranslation.FW.MyEnum;
using MyKernel.BI.BI.Classe.ModeleTest;
using MyIdentity.BI.Classe;
using System.IO.Compression;
using MyKernel.BI.BI.Classe.Validation;
using MyKernel.BI.Execution.Classe.UpdateKeyAction;
using MyKernel.BI.Execution.Formule.Classe;
using System.Dynamic;
using System.Collections;

namespace MyData.BI.Persistance.Classe {
    public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
    {
#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Swaps the duplicate's own tables (those without SousModele) for the origin's tables
        /// while keeping the removed tables' source fields.
        /// </summary>
        private static void EffacerTablesModeleCopie(Modele aModeleOrigine, Modele aModeleDupliquer)
        {
            Dictionary<string, List<ChampBase>> champSourcesBySousModele = new Dictionary<string, List<ChampBase>>();
            // ToList is needed because RetirerTable changes the Tables collection while the loop
            // runs.
            var aTablesAEffacer = aModeleDupliquer.Tables.Where(x => x.SousModele == null).ToList();
            foreach (var aTableAEffacer in aTablesAEffacer)
            {
                // Source fields are captured only for models that are neither REST nor file
                // models, so tables from those models are reattached without them.
                if (aModeleOrigine is ModeleRest == false && aModeleOrigine is ModeleFichier == false)
                {
                    var aChampBaseSource = aTableAEffacer.Champs.EnumererArbreChamp().Where(x => x.TypeValeur.TypeSourceChampValeur == EnumTypeSourceChampValeur.Source).ToList();
                    // Dictionary.Add throws on a duplicate key, so the removed tables must have
                    // distinct aliases.
                    champSourcesBySousModele.Add(aTableAEffacer.Alias, aChampBaseSource);
                }

                aModeleDupliquer.RetirerTable(aTableAEffacer);
            }

            if (aModeleOrigine.IsModeleDW == true)
            {
                aModeleOrigine.AffecterTableModeleSourceDW(aModeleOrigine.GetProjet());
            }

            // Correction Alias
            {
                // A separate list is taken so the loop below runs over a fixed set of origin
                // tables while they are added to the duplicate.
                List<Table> aListTableModeleODestination = aModeleOrigine.Tables.Select(x => x).ToList();
                List<string> aListAliasTable = aListTableModeleODestination.Select(x => x.Alias).ToList();
                foreach (var item in aModeleDupliquer.Tables)
                {
                    if (aListAliasTable.Contains(item.Alias) == true)
                    {
                       // Each new alias is added to the list, so later duplicate tables cannot
                       // take the same alias.
                       var aNewAlias = NomHelper.NouveauNom(aListAliasTable, item.Alias, false);
                        item.Alias = aNewAlias;
                        aListAliasTable.Add(aNewAlias);
                    }
                }

                foreach (var aTable in aListTableModeleODestination)
                {
                    List<ChampBase> aListChampBaseSource = aTable.Champs.EnumererArbreChamp().ToList();
                    // Moved tables and their fields go one inheritance level up.
                    aTable.Heritage.AugmenterHeritage();

                    aListChampBaseSource.ForEach(x => x.Heritage.AugmenterHeritage());
                    aModeleDupliquer.AjouterTable(aTable);
                    List<ChampBase> aListChampSourceAjoute;
                    // Captured source fields are matched to origin tables by alias. Only duplicate
                    // aliases were renamed above, so a removed table's fields rejoin the origin
                    // table with the same alias.
                    if (champSourcesBySousModele.TryGetValue(aTable.Alias, out aListChampSourceAjoute) == true)
                    {
                        foreach (ChampBase aChampBaseSource in aListChampSourceAjoute)
                        {
                            ChampGroupe aParentTemp = null;
                            if (aChampBaseSource.Parent != null)
                            {
                                // The parent group is found by identifier first, then by name. If
                                // neither is found, the field is reattached at the root.
                                aParentTemp = aListChampBaseSource.OfType<ChampGroupe>().GetByIdentifiant(aChampBaseSource.Parent.Identifiant);
                                if (aParentTemp == null)
                                {
                                    aParentTemp = aListChampBaseSource.OfType<ChampGroupe>().GetByNomOrDefault(aChampBaseSource.Parent.Nom);
                                }
                            }
                            if (aParentTemp == null)
                            {
                                aChampBaseSource.Parent = null;
                            }
                            else
                            {
                                aChampBaseSource.Parent = aParentTemp;
                            }


                            // The field is looked up by identifier in the snapshot taken before
                            // any fields were reattached, then by name in the live tree. If
                            // neither matches, the captured field is added; in every case it is
                            // then moved to this table.
                            var aChampBase = aListChampBaseSource.GetByIdentifiant(aChampBaseSource.Identifiant);
                            if (aChampBase == null)
                            {
                                if (aChampBaseSource is Champ)
                                {
                                    // A plain field is matched by name only against other plain
                                    // fields, so a group with the same name cannot take its place.
                                    aChampBase = aTable.Champs.EnumererArbreChamp().OfType<Champ>().GetByNomOrDefault(aChampBaseSource.Nom);
                                }
                                else
                                {
                                    aChampBase = aTable.Champs.EnumererArbreChamp().GetByNomOrDefault(aChampBaseSource.Nom);
                                }

                            }

                            if (aChampBase == null)
                            {
                                aTable.AjouterChampBase(aChampBaseSource, aChampBaseSource.Parent);
                            }
                            aChampBaseSource.ChangeOwner(aTable, false);
                        }
                    }
                }
            }
        }
#endif


        /// <summary>
        /// Renames the origin's destination fields whose NomSQL or name already exists in the
        /// duplicate, and frees index names already in use.
        /// </summary>
        private void VerifierNomSQLEtNom(ProjetData aProjetRef, Modele aModeleDupliquer, Modele aModeleOrigine)
        {
            var aListChampDest = aModeleDupliquer.ChampDestinations.EnumererArbreChamp().OfType<Champ>().ToList();
            var aListNomSQL = aListChampDest.Select(x => x.NomSQL).ToList();
            var aListNom = aListChampDest.Select(x => x.Nom).ToList();
            var aListNomIndex = aListChampDest.Select(x => x.NomIndex).ToList();
            IEnumerable<TableDW> aListTableDW;
            string aNomSQLCalculer, aNouveauNom;
            // Obsolete origin fields are skipped and keep their names.
            foreach (var aChampDestination in aModeleOrigine.ChampDestinations.EnumererArbreChamp().OfType<Champ>().Where(x => x.Obsolescence.IsObsolete == false))
            {
                if (aListChampDest.GetByNomSQL(aChampDestination.NomSQL) != null)
                {
                    aNomSQLCalculer = GenerateurNomSQL.GenererNomSQL(aChampDestination.NomSQL, aListNomSQL, -1);
                    // Every model using the origin is loaded, and its DW tables built on the
                    // origin are renamed to match.
                    foreach (var aModeleUtilisant in aProjetRef.GetModelesUtlisant(aModeleOrigine))
                    {

                        ChargerModeleEtConnexion(aModeleUtilisant, false, true);

                        aListTableDW = aModeleUtilisant.Tables.OfType<TableDW>().Where(x => x.ModeleSource == aModeleOrigine);
                        foreach (var aTable in aListTableDW)
                        {
                            // Dependent fields are matched by the old NomSQL. They must be renamed
                            // before the origin field changes at line 160, or they would no longer
                            // be found.
                            Champ aChampTemp = aTable.Champs.EnumererArbreChamp().OfType<Champ>().GetByNomSQL(aChampDestination.NomSQL);
                            if (aChampTemp != null)
                            {
                                aChampTemp.NomSQL = aNomSQLCalculer;
                            }
                        }
                    }
                    aChampDestination.NomSQL = aNomSQLCalculer;
                    aListNomSQL.Add(aNomSQLCalculer);

                }

                if (aListChampDest.GetByNomOrDefault(aChampDestination.Nom) != null)
                {
                    // The new name is the old name followed by the translated override suffix,
                    // made unique against the duplicate's names.
                    aNouveauNom = GenerateurNomSQL.NomUnique(aChampDestination.Nom + " " + MyTranslation.FW.Traduction.rs_Surcharge, aListNom, -1);
                    foreach (var aModeleUtilisant in aProjetRef.GetModelesUtlisant(aModeleOrigine))
                    {
                        ChargerModeleEtConnexion(aModeleUtilisant, false, true);

                        aListTableDW = aModeleUtilisant.Tables.OfType<TableDW>().Where(x => x.ModeleSource == aModeleOrigine);
                        foreach (var aTable in aListTableDW)
                        {
                            // The lookup uses the field's current NomSQL, which the block above
                            // may already have renamed, both here and in the dependent tables.
                            // That block must therefore run first so both sides still match.
                            Champ aChampTemp = aTable.Champs.EnumererArbreChamp().OfType<Champ>().GetByNomSQL(aChampDestination.NomSQL);
                            if (aChampTemp != null)
                            {
                                aChampTemp.Nom = aNouveauNom;
                            }
                        }
                    }
                    aChampDestination.Nom = aNouveauNom;
                    aListNom.Add(aNouveauNom);

                }

                if (aChampDestination.IsIndex == true)
                {
                    // Reserved index names are the project's index names plus those of the
                    // duplicate's destination fields.
                    var aListNomsIndex = aProjetRef.RecuperNomsIndexProjet().ToList();
                    foreach (var aNomIndex in aListNomIndex)
                    {
                        if (aListNomsIndex.Contains(aNomIndex) == false)
                        {
                            aListNomsIndex.Add(aNomIndex);
                        }
                    }
                    if (aListNomsIndex.Contains(aChampDestination.NomIndex) == true)
                    {
                        {
                            // A new index name is generated within the datawarehouse's maximum SQL
                            // name length.
                            var nbCarMax = aProjetRef.GetDatawarehouse().GetTailleNomSQL();
                            string newIndex = ChampHelper.GetNomIndex(aProjetRef, aModeleDupliquer, aListNomsIndex, nbCarMax);
                            aChampDestination.NomIndex = newIndex;
                        }

                    }
                }
            }
        }

#if NOYAU_AUTRE_VERSION
        private IRetourAvecErreur AjouterItemSousDossierSurServeurAvecVerificationProjet( ProjetData aProjetRef, ItemProjetBase aItemDupplique, Dossier aDossierParent, EnumLangue aLangue)
        {
            if (aItemDupplique.ItemProjetType == EnumItemProjetType.Modele)
            {
                Modele aModeleCopie = (Modele)aItemDupplique;
                //Gestion des noms sql des modeles Odestination
                if (aModeleCopie.IsDestinationDW)
                {
                    var aNomTableSQLUtilisee = aProjetRef.GetNomTableSQLUtilised();
                    // List.Remove drops only the first occurrence of the model's own name. If the
                    // name is still present, another model uses it and a new name is generated.
                    aNomTableSQLUtilisee.Remove(aModeleCopie.ConfigurationETL.GetNomTableSQL());
                    if (aNomTableSQLUtilisee.Contains(aModeleCopie.ConfigurationETL.GetNomTableSQL()))
                    {
                        aProjetRef.GenererNomTableSQL(aModeleCopie, null);
                    }
                }
                // A locked model is not placed in the folder as is. It is sent as an override copy
                // that inherits from it, and only an unlocked model is added directly.
                if (aModeleCopie.IsVerrouilled == true)
                {
                    var aRetour = this.EnvoyerModeleCommeModeleSurcharger(aModeleCopie, aProjetRef, aDossierParent, aLangue);
                    if (aRetour.IsOperationReussie == false)
                    {
                        return aRetour;
                    }
                }
                else
                {
                    aDossierParent.Liste.Add(aModeleCopie);
                    aModeleCopie.Parent = aDossierParent;
                    MarkModifiedRecursive(aModeleCopie);
                }


                // Both paths then go through the consolidation check, which may add a
                // database-name field.
                var aRetour2 = this.AjouterItemSurServeurAvecVerificationProjet(aProjetRef, aModeleCopie, aLangue);
                if (aRetour2.IsOperationReussie == false)
                {
                    return aRetour2;
                }
            }
            else
            {
                aDossierParent.Liste.Add(aItemDupplique);
                aItemDupplique.Parent = aDossierParent;
                MarkModifiedRecursive(aItemDupplique);
            }
            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }
#endif

#if NOYAU_AUTRE_VERSION
        private IRetourAvecErreur AjouterItemSurServeurAvecVerificationProjet(ProjetData aProjetRef, Modele aItemDupplique, EnumLangue aLangue)
        {
            var aConnexionBaseParent = aItemDupplique.GetConnexionBaseDeDonneeParent();
            if (aConnexionBaseParent != null)
            {
                // The parent connection must be loaded before IsConsolidationDeConnexion is read.
                // A failed load is returned unchanged.
                var aRetourCharger = this.ChargerConnexion(aConnexionBaseParent, true, false);
                if (aRetourCharger.IsOperationReussie == false)
                {
                    return aRetourCharger;
                }

                var nbCarMax = aProjetRef.GetDatawarehouse().GetTailleNomSQL();
                if (aConnexionBaseParent.IsConsolidationDeConnexion == true)
                {
                    // Consolidated connections force a full load. A dynamic SQL table name is
                    // generated only when none is set yet.
                    if (aItemDupplique.ChargementETL != EnumChargementETL.Totale)
                    {
                        aItemDupplique.ChargementETL = EnumChargementETL.Totale;
                        if (aItemDupplique.IsDestinationDW == true && string.IsNullOrEmpty(aItemDupplique.ConfigurationETL.GetNomTableSQL()) == true && ((DestinationETLDW)aItemDupplique.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique.Valeur == true)
                        {
                            aItemDupplique.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(aProjetRef.GenererNomTableSQL(aItemDupplique, null)));
                        }
                    }

                    var aListChampDest = aItemDupplique.EnumererChampDest<Champ>().ToList();
                    Champ aChampdefault = aListChampDest.FirstOrDefault(x => x.NomSQL == ModeleBase.NOM_CHAMP_DATABASENAME);
                    // The field is added only when no destination field has exactly this NomSQL.
                    // The NomSQL actually assigned below is made unique against the existing
                    // names.
                    if (aChampdefault == null)
                    {
                        Champ aNewChampDefault = new Champ(aItemDupplique) { Type = EnumChamp.Int, Qualification = EnumQualification.Valeur, Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.Entier) };
                        aNewChampDefault.Nom = NomHelper.NouveauNom(aListChampDest, ModeleBase.NOM_CHAMP_DATABASENAME);
                        aNewChampDefault.Calcul = EnumCalcul.Aucun;
                        aNewChampDefault.Parent = null;
                        aNewChampDefault.IsDataBaseName = true;
                        aChampdefault = aNewChampDefault;

                        // All returns true on an empty list, so a model with no destination fields
                        // gets the database-name field as an index rather than as a primary key.
                        if (aListChampDest.All(x => x.IsIndex == true) == true)
                        {
                            aChampdefault.IsIndex = true;
                            var aListNomsIndex = aProjetRef.RecuperNomsIndexProjet().ToList();
                            aChampdefault.NomIndex = ChampHelper.GetNomIndex(aProjetRef, aItemDupplique, aListNomsIndex, nbCarMax);
                        }
                        else
                        {
                            aChampdefault.IsClePrimaire = true;
                        }

                        var aListeNomSQLExistant = aListChampDest.Select(x => x.NomSQL).ToList();
                        aChampdefault.NomSQL = GenerateurNomSQL.GenererNomSQL(ModeleBase.NOM_CHAMP_DATABASENAME, aListeNomSQLExistant);
                        aChampdefault.TexteFormule.SetTexte(FormuleBIHelper.GetTexteFormuleToString(FormuleBIHelper.GetTexteFormule(EnumFormule.GetDatabase, aLangue)), aLangue, aChampdefault.Owner);
                        // The identifier is generated from the name, so the name must be set
                        // first.
                        GenerateurIdentifiant.GenererEtModifierId<IChampBase>(aItemDupplique, aChampdefault, false, aChampdefault.Nom, true);
                        aItemDupplique.AjouterChampBase(aChampdefault, null);
                    }
                }
            }
            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }
#endif

#if NOYAU_AUTRE_VERSION
        private IRetourAvecErreur EnvoyerModeleCommeModeleSurcharger(
            Modele aModeleOrigine,
            ProjetData aProjetRef,
            Dossier aDossierParent,
            EnumLangue aLangue)
        {
            Modele aModeleSurcharge;
            // The override keeps the concrete model type so that Copy fills an instance of the
            // same kind.
            if (aModeleOrigine is ModeleConso)
            {
                aModeleSurcharge = new ModeleConso(aModeleOrigine.Nom, null, false);
            }
            else if (aModeleOrigine is ModeleFichier aModeleFichier)
            {
                aModeleSurcharge = new ModeleFichier(aModeleFichier.Nom, null, aModeleFichier.GetTypeModele(), false);
            }
            else if (aModeleOrigine is ModeleRest aModeleRest)
            {
                aModeleSurcharge = new ModeleRest(aModeleRest.Nom, null, false);
            }
            else
            {
                aModeleSurcharge = new Modele(aModeleOrigine.Nom, null, false);
            }

            // After the copy, each inheritable part goes one inheritance level up, so the override
            // inherits from the origin instead of owning those values.
            aModeleSurcharge.Copy(aModeleOrigine, CopyArgs.Defaut);
            aModeleSurcharge.InfoExtension.Heritage.AugmenterHeritage();
            // The override is marked as not created by the client.
            aModeleSurcharge.InfoExtension.IsCreeParClient = false;
            if (aModeleSurcharge is ModeleFichier aModeleFichierSurcharge)
            {
                aModeleFichierSurcharge.Configuration?.Heritage.AugmenterHeritage();
            }
            // Obsolescence is raised only when it is set, so a non-obsolete state is left
            // untouched.
            if (aModeleSurcharge.Obsolescence.IsObsolete)
            {
                aModeleSurcharge.Obsolescence.Heritage.AugmenterHeritage();
            }

            //Hérite des droits 
            aModeleSurcharge.Droit.DroitUtilisateursBase.ForEach(x => x.Heritage.AugmenterHeritage());

            //Les Tables
            foreach (var aTableSurcharge in aModeleSurcharge.Tables)
            {
                aTableSurcharge.Heritage.AugmenterHeritage();
            }

            //Les Champs Destinations
            foreach (var aChampSurchage in aModeleSurcharge.ChampDestinations.EnumererArbreChamp())
            {
                aChampSurchage.Heritage.AugmenterHeritage();
                if (aChampSurchage is Champ aChampSurchage2)
                {
                    aChampSurchage2.Taille.Heritage.AugmenterHeritage();
                    if (aChampSurchage2.Obsolescence.IsObsolete)
                    {
                        aChampSurchage2.Obsolescence.Heritage.AugmenterHeritage();
                    }
                }
            }

            //Les champs Source
            foreach (var aChampSourceOrigine in aModeleSurcharge.ChampsSource.EnumererArbreChamp())
            {
                aChampSourceOrigine.Heritage.AugmenterHeritage();
                if (aChampSourceOrigine is Champ aChampSourceOrigine2 && aChampSourceOrigine2.Obsolescence.IsObsolete == true)
                {
                    aChampSourceOrigine2.Obsolescence.Heritage.AugmenterHeritage();
                }
            }
            //Les jointures
            foreach (var aJointure in aModeleSurcharge.Jointures)
            {
                aJointure.Heritage.AugmenterHeritage();
            }

            //Les liens virtuels
            foreach (var lvl in aModeleSurcharge.LiensVirtuels)
            {
                lvl.Heritage.AugmenterHeritage();
            }

            //Les requetes
            foreach (var aRequete in aModeleSurcharge.Requetes)
            {
                aRequete.Heritage.AugmenterHeritage();
            }

            //Les filtres
            foreach (var aFiltre in aModeleSurcharge.FiltreWhere.Enumerer())
            {
                aFiltre.Heritage.AugmenterHeritage();
            }
            foreach (var aFiltre in aModeleSurcharge.FiltreHaving.Enumerer())
            {
                aFiltre.Heritage.AugmenterHeritage();
            }


            if (aModeleSurcharge.ConfigurationETL.DestinationETL is DestinationETLDW aDestinationETLDW)
            {
                aDestinationETLDW.IsNomTableSQLDynamique.Heritage.AugmenterHeritage();
                aDestinationETLDW.NomTableSQL.Heritage.AugmenterHeritage();
                aDestinationETLDW.IsConserverIndex.Heritage.AugmenterHeritage();
            }
            
            // The override is unlocked before import. Its import result is returned as is.
            aModeleSurcharge.IsVerrouilled = false;
            var ret = ImporterItemProjet(aProjetRef, aModeleSurcharge, aLangue);

            return ret;
        }
#endif
    }
}
