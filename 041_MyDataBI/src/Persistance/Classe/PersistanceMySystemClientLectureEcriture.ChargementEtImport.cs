namespace MyData.BI.Persistance.Classe
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using MyData.BI.Classe;
   using MyData.BI.Helper;
   using MyException.FW.Classe;
   using MyException.FW.Helper;
   using MyException.FW.Interface;
   using MyFile.Data.Helper;
   using MyKernel.BI.BI.Classe;
   using MyKernel.BI.BI.Helper;
   using MyKernel.BI.BI.MyEnum;
   using MyKernel.BI.Persistance.Classe;
   using MyPersistance.FW.Persistance.Classe;
   using MyPersistance.FW.Persistance.Interface;
   using MyTranslation.FW.MyEnum;
   using MyCore.FW.Helper;
   using MyDatabase.Interface.MyEnum;

   public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
   {
#if NOYAU_AUTRE_VERSION
      private IRetourAvecErreur ChargerProgrammeModele(Modele modele, ProjetData projet)
      {
         RetourAvecErreur<GroupePersistantBinaire> reponseChargement = _ServicePersistanceMySystem.ChargerModele(modele.GetPathDossier(), modele.Nom, 0);
         if (reponseChargement.IsOperationReussie)
         {
            GroupePersistantDico groupe = reponseChargement.Retour.ToGroupePersistantDico();
            // Reading a property also removes it from the group. That keeps these flags out of
            // what Frequence.Charger sees next. A missing manual flag defaults to true, and a
            // missing auto flag defaults to false.
            bool isChargeManuel = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ISCHARGEMENTMANUEL, true);
            bool isChargeAuto = groupe.GetProprieteAndRemove(Nom.PROPRIETE_ISCHARGEMENTAUTO, false);
            Frequence frequence = new();
            var frequenceReponse = frequence.Charger(groupe);
            if (frequenceReponse.IsOperationReussie)
            {
               // A schedule is made when loading is manual, whatever the frequency. It is also
               // made when loading is automatic and a frequency is set. Otherwise the model gets
               // no ETL program.
               if (isChargeManuel || (isChargeAuto && frequence.FrequenceType != EnumFrequenceMAJ.AucuneFrequence))
               {
                  // Start and end dates are cleared before the summary is built. This way, models
                  // with the same frequency share one program name and so one ProgrammeEtl.
                  frequence.DateDebut = null;
                  frequence.DateFin = null;
                  string frequenceString = frequence.GenererResume();
                  ProgrammeEtl programmeEtl = projet.ProgrammesETLs.GetByNomOrDefault(frequenceString);
                  if (programmeEtl == null)
                  {
                     // A program created here starts as charged, and later models with the same
                     // summary are added to it.
                     programmeEtl = new ProgrammeEtl(frequenceString) { IsCharged = true };
                     projet.ProgrammesETLs.Add(programmeEtl);
                  }
                  programmeEtl.ModelesACharger.Add(modele.Identifiant);
               }
            }
            else
            {
               return frequenceReponse.ToRetourAvecErreur();
            }
         }
         // A failed model load is passed back as is. A schedule that fails to load returns its own
         // error.
         return reponseChargement;
      }
#endif

#if NOYAU_AUTRE_VERSION
      private static void NormaliserTablesSql(IEnumerable<Table> tables, ConnexionBaseDeDonnee connexion)
      {
         // Pour déterminer si nous allons remplacer des noms de table
         // si nous sont sur As400 et que nous avons des noms de table
         // qui sont dans le format Y1_TableName, Y2_TableName nous
         // allons simplement enlever Y1_, Y2_ du nom sql.
         bool isAs400 = EnumConnexionHelper.IsAS400(connexion.ConnexionType);
         foreach (Table table in tables)
         {
            // Auto-size is switched off before the height is set by hand, so that the new height
            // is kept.
            table.IsAutoSize = false;
            if (table.IsOuvert)
            {
               // An open table grows by 4 for every 12 units of height beyond 24, plus 14. For
               // example, a height of 60 gives nbCh 3, so the new height is 60 + 14 + 12 = 86.
               int nbCh = (table.Hauteur - 24) / 12;
               table.Hauteur += 14 + (nbCh * 4);
            }

            // The Y1 and Y2 prefixes are removed on every connection type, not only on AS400.
            table.SetNomSQL(table.NomSQL.Remplacer(Nom.PREFIX_Y1_YELLOWBRICK_AS400, string.Empty, StringComparison.OrdinalIgnoreCase));

            table.SetNomSQL(table.NomSQL.Remplacer(Nom.PREFIX_Y2_YELLOWBRICK_AS400, string.Empty, StringComparison.OrdinalIgnoreCase));

            if (isAs400)
            {
               //La base de donnée en TESTEUR est AS400
               // il n'est pas possible d'avoir un "-" dans le nom
               // d'objet SQL, il va donc etre remplacer par un "_"
               table.SetNomSQL(table.NomSQL.Remplacer(Nom.PREFIX_Y2_YELLOWBRICK_DEV, "_DEV_", StringComparison.OrdinalIgnoreCase));
            }
         }
      }
#endif

#if NOYAU_AUTRE_VERSION
      private IRetourAvecErreur ChargerDictionnairesProjet(ProjetData projet)
      {
         List<ValeurDictionnaire> valeurDicos = new List<ValeurDictionnaire>();
         foreach (ConnexionBaseDeDonnee connexion in projet.EnumererArbreConnexionBaseDeDonnee())
         {
            RetourAvecErreur<List<GroupePersistantBinaire>> reponseValeurDico = _ServicePersistanceMySystem.ChargerDictionnaire(connexion.GetPathDossier(), connexion.Nom);
            if (!reponseValeurDico.IsOperationReussie)
            {
               // The first connection whose dictionary fails aborts the load, and no values are
               // imported into the project.
               return reponseValeurDico;
            }

            foreach (GroupePersistantBinaire itemGroupe in reponseValeurDico.Retour)
            {
               GroupePersistantDico groupe = itemGroupe.ToGroupePersistantDico();
               ValeurDictionnaire valeurDico = new ValeurDictionnaire();
               valeurDico.Charger(groupe);
               valeurDicos.Add(valeurDico);
            }
         }

         // Values scanned from the models are added after the stored ones. ImporterValeursDico
         // receives both sets in this order.
         valeurDicos.AddRange(DictionnaireChampHelper.ScannerValeurDictionnaires(projet.EnumererArbreModele()));
         projet.ImporterValeursDico(valeurDicos);
         return RetourAvecErreur.OperationReussie;
      }
#endif

      private static void ReinitialiserZoom(Modele modele)
      {
         // A zoom within 0.1 of 8 is taken as this value and reset to 1. Any other zoom is left
         // alone.
         if (Math.Abs(modele.Zoom - 8) < 0.1)
         {
            modele.Zoom = 1;
         }
      }

      /// <summary>
      /// Copie sur le disque le fichier source CSV s'il y en a un
      /// </summary>
      /// <param name="modele">Le modèle</param>
      /// <param name="nomProjet">Le nom du projet</param>
      /// <param name="cheminDonneeDestination">Le chemin de données de destination</param>
      private IRetourAvecErreur DeplacerFichierSourceModele(ModeleFichier modele, string nomProjet, string cheminDonneeDestination)
      {
         if (modele.Configuration.AccesFichier is AccesLocal source)
         {
            // An empty path counts as relative, so the file is still moved.
            if ((!source.CheminFichier.IsVide()) && source.CheminFichier.GetPath().IsCheminAbsolu())
            {
               // le chemin est en absolu, nous n'avons pas besoin de déplacer le fichier
               return RetourAvecErreur.OperationReussie;
            }
            else
            {
               string cheminDonnee = PathHelper.Combiner(cheminDonneeDestination, MyKernel.BI.BI.Classe.ConfigurationMySystemLocal.CheminDonneeConfigurationFichier());
               RetourAvecErreur<string> reponse = _ServicePersistanceMySystem.DeplacerFichierSource(source.CheminFichier.GetPath(), PathHelper.Combiner(nomProjet, MyKernel.BI.BI.Classe.ConfigurationMySystemLocal.NomDossierModeleEssential(), modele.GetPathDossier()), PathHelper.Combiner(cheminDonnee, modele.GetNomDossierDataUnique()));
               // The path is set to whatever the service returned, even when the move reported a
               // failure.
               source.CheminFichier.StringToPath(reponse.Retour);
               return reponse;
            }
         }

         return RetourAvecErreur.OperationReussie;
      }

      /// <inheritdoc/>
      public IRetourAvecErreur RenomerDossierConfigurationSourceModel(string oldIdModele, string newIdModele)
      {
         return _ServicePersistanceMySystem.RenomerDossierConfigurationSourceModel(oldIdModele, newIdModele);
      }

      /// <inheritdoc/>
      public static IRetourAvecErreur ChargerItemProjetAExporter(IEnumerable<ItemProjetBase> elementsAExporter, bool verrouillageExport, SourceProjetBase sourceProjetChargement)
      {
         // The tree is copied into a list first, because loading a model can change the items
         // being enumerated.
         foreach (ItemProjetBase item in elementsAExporter.EnumererArbreItemProjet().ToList())
         {
            if (item is Modele modele)
            {
               IRetourAvecErreur reponse = sourceProjetChargement.ChargerModeleEtConnexion(modele, false);
               if (!reponse.IsOperationReussie)
               {
                  return reponse;
               }
               // Verrouillage is only ever added here, never removed, and only on models that
               // loaded without error.
               modele.IsVerrouilled |= verrouillageExport;
            }
         }

         return RetourAvecErreur.OperationReussie;
      }

      /// <inheritdoc/>
      public RetourAvecErreur RenommerItemProjet(ItemProjetBase item, string nouveauNom)
      {
         switch (item.ItemProjetType)
         {
            case EnumItemProjetType.Modele:
               // A model rename also needs its inheritance level, so the service can find the
               // model's files.
               return _ServicePersistanceMySystem.RenommerModele(item.GetPathDossier(), item.Nom, nouveauNom, ((Modele)item).InfoExtension.Heritage.GetNiveauHeritage());
            case EnumItemProjetType.Dossier:
               return _ServicePersistanceMySystem.RenommerDossier(item.GetPathDossier(), item.Nom, nouveauNom);
            case EnumItemProjetType.Connexion:
               return _ServicePersistanceMySystem.RenommerConnexion(item.GetPathDossier(), item.Nom, nouveauNom);
         }

         // Item types other than model, folder and connection have nothing on disk to rename, and
         // they report success.
         return RetourAvecErreur.OperationReussie;
      }

#if NOYAU_AUTRE_VERSION
      /// <inheritdoc/>
      protected RetourAvecErreur ImporterItemsProjet(ProjetData projet, IReadOnlyList<ItemProjetBase> itemsProjetAImporter, IEnumerable<TableCorrespondance> tableCorrespondancesAImporter, EnumLangue langueParDefaut)
      {
         // on renomme les modèles téléchargés (sans dossier de configuration en local) pour eviter des
         // conflits de persistance, il est tous de suite vérifié que tout les modèles sont en local
         // dans la phase de download
         RetourAvecErreur fichierResult = MergeTableCorrespondances(projet, itemsProjetAImporter, tableCorrespondancesAImporter);
         if (!fichierResult.IsOperationReussie)
         {
            return fichierResult;
         }

         // Map pour réaffecter les modèles sources des DW par des modèles fraîchement mis à jour
         Dictionary<Modele, List<Table>> modelesDWAvecLeursTablesDW = new ();
         // Each DW model's tables are cloned before any relinking or import runs, so this map
         // keeps their state as it was before the import.
         foreach (Modele modeleDW in projet.EnumererArbreModele().Where(x => x.IsModeleDW))
            modelesDWAvecLeursTablesDW.Add(modeleDW, modeleDW.Tables.Select(x => x._Clone()).ToList());

         Dictionary<string, Modele> modelesProjetInitial = new ();
         foreach (Modele x in projet.EnumererArbreModele().Where(x => !x.IsModeleDW))
            modelesProjetInitial.Add(x.Identifiant, x);

         foreach (Modele modele in projet.EnumererArbreModele().Where(x => !x.IsModeleDW))
            modele.AffecterTableModeleSourceDW(projet);

         // Import et fusion des items
         List<ItemProjetBase> itemProjets = OrdonnerItemsProjet(itemsProjetAImporter.ToList());
         // Identifiers of models already loaded in the incoming set go into ExcludedTableNames
         // before the import loop reads them.
         ExcludedTableNames = itemProjets.OfType<Modele>().Where(m => m.IsCharged).Select(m => m.Identifiant).ToList();
         foreach (ItemProjetBase item in itemProjets)
         {
            // The first failing item stops the import. Items imported before it stay in the
            // project.
            IRetourAvecErreur resultat = ImporterItemProjet(projet, item, langueParDefaut);
            if (!resultat.IsOperationReussie)
            {
               return resultat.ToRetourAvecErreur();
            }
         }

         // Pour mettre a jour les noms de table
         // on va recharger les modeles non chargés et qui servent de source à une DW immédiat
         // afin que la modification apparaisse dans la popup.
         // On ne reçois que l'alimentation directe, pas d'alimentation dans la lignée
         // le ModeleSource dans du DW may be not linked with the source model in the already uploaded project:
         // On try to fix the model references in the current projet with the just imported models
         foreach (Modele modeleDw in projet.EnumererArbreModele())
         {
            if (modeleDw.IsModeleDW)
            {
               modeleDw.AffecterTableModeleSourceDW(projet);

               // In the current projet chek if the model dw cited in "TableDW" in fact references
               // a model with the same identifier in the projet that has been just uploaded
               foreach (TableDW tableDw in modeleDw.Tables.OfType<TableDW>())
               {
                  // A source model that was in the project before the import wins over any link
                  // that AffecterTableModeleSourceDW just set.
                  if (modelesProjetInitial.ContainsKey(tableDw.IdModele))
                     tableDw.SetLienModeleSource(modelesProjetInitial[tableDw.IdModele]);

                  if (tableDw.ModeleSource != null)
                  {
                     // get the source model reference
                     Modele modeleSourceDT = projet.GetModeleByIdentifiant(tableDw.ModeleSource.Identifiant);
                     // if the model is found in the just uploaded projet but not loaded in the current projet we try to load it
                     if (modeleSourceDT != null && !modeleSourceDT.IsCharged)
                     {
                        // The result of this load is ignored. Relinking still goes ahead with a
                        // model that may be only partly loaded.
                        base.ChargerModeleEtConnexion(modeleSourceDT, false, true);
                        modeleSourceDT.AffecterTableModeleSourceDW(projet);
                     }

                     if (modeleSourceDT != null)
                        ApplyModeleSource(modeleDw, tableDw, modeleSourceDT);

                     // Only for a DW-destination source is the SQL name taken from its ETL
                     // configuration. A null or empty name, or one that differs only in case,
                     // leaves NomSQL as it is.
                     if (tableDw.ModeleSource.IsDestinationDW)
                     {
                        // Nous devons remplacer le nom de schéma de la table cible à l'importation d'un modèle DW
                        string nomTableSQL = tableDw.ModeleSource.ConfigurationETL?.GetNomTableSQL();
                        if (!string.IsNullOrEmpty(nomTableSQL)
                            && !string.Equals(nomTableSQL, tableDw.NomSQL, StringComparison.OrdinalIgnoreCase))
                        {
                           tableDw.SetNomSQL(nomTableSQL);
                        }
                     }
                  }
               }
            }
         }

         return RetourAvecErreur.OperationReussie;
      }
#endif

#if NOYAU_AUTRE_VERSION
      internal static List<ItemProjetBase> OrdonnerItemsProjet(IEnumerable<ItemProjetBase> items)
      {
         List<ItemProjetBase> itemProjets = items.EnumererArbreItemProjet().ToList();
         // Each folder is rebuilt from its identifiers and properties, with Parent cleared. The
         // returned list therefore holds new instances, and later changes do not touch the
         // caller's items.
         List<(Dossier dossier, bool isFind)> tuples = itemProjets.OfType<Dossier>().Select(x => (new Dossier(x.ParentIdentifiant, x.IdProjet) { Parent = null, NomProprietes = x.NomProprietes }, false)).ToList();
         // Models are rebuilt through ModeleExportHelper from their package type, profile and
         // identifiers. Every flag in these tuples starts as false.
         List<(Modele modele, bool isFind)> tuplesModele = itemProjets.OfType<Modele>().Select(x => (ModeleExportHelper.CreerModele(x.TypePackage, x.FromProfil, x.ParentIdentifiant, x.IdProjet), false)).ToList();

         List<Dossier> dossiersClonesNonTrouves = tuples.Where(x => !x.isFind).Select(x => x.dossier).ToList();
         List<Dossier> dossiersClones = tuples.Where(x => x.isFind).Select(x => x.dossier).ToList();

         // Both model groups go through SortModelesByRank, so models are imported in rank order
         // within their group.
         IEnumerable<Modele> modelesClonesNonTrouves = SortModelesByRank(tuplesModele.Where(x => !x.isFind).Select(x => x.modele).ToList());
         IEnumerable<Modele> modelesClones = SortModelesByRank(tuplesModele.Where(x => x.isFind).Select(x => x.modele).ToList());

         List<ItemProjetBase> items2 = new List<ItemProjetBase>();
         // Every item whose flag was built as false lands in this first group, followed by the
         // rest, and folders always come before models within each group. This keeps containers
         // ahead of their contents during the import loop.
         items2.AddRange(dossiersClonesNonTrouves);
         items2.AddRange(modelesClonesNonTrouves);
         items2.AddRange(dossiersClones);
         items2.AddRange(modelesClones);
         // Parents are relinked only among the items in this list. A folder whose
         // ParentIdentifiant matches none of them keeps a null Parent, which was cleared when the
         // item was built.
         items2.OfType<Dossier>().ForEach(x => x.Parent = items2.OfType<Dossier>().FirstOrDefault(y => y.Identifiant == x.ParentIdentifiant));
         return items2;
      }
#endif
   }
}
