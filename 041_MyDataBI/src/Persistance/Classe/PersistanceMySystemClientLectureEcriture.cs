#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyData.BI.Classe;
using MyData.BI.Interface;
using MyData.BI.Helper;
using MyData.BI.DB.Interface;
using MyData.Infrastructure.ETL.BI.Classe;
using MyData.Infrastructure.MigrationVersPostgre.BI.Classe;
using MyData.Infrastructure.MigrationVersPostgre.BI.Interface;
using MyData.Infrastructure.Migration.BI.Classe;
using MyData.Infrastructure.Migration.BI.Interface;
using MyDatabase.Interface;
using MyDatabase.Interface.MyEnum;
using MyEchangeMySqlite.BI.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using MyKernel.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Commun.Windows;
using MyKernel.BI.Persistance.Interface;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using MyPersistance.FW.Persistance.Service;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Persistance.Classe;

using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Enumerable;
using MyCore.FW.Database;
using System.Windows;
using MyData.Infrastructure.PivotTable.BI.Classe; 
using MyKernel.BI.Calcul.Interface;
using MyDatabase.Service.Interface;
using MyTranslation.BI.Messages;
#endregion

namespace MyData.BI.Persistance.Classe
{
  public partial class PersistanceMySystemClientLectureEcriture : PersistanceMySystemClientProgramation
  {
    private IReadOnlyList<string> ExcludedTableNames;

    protected PersistanceMySystemClientLectureEcriture(IServicePersistanceMySystemCallBack callBack,
                                                       ConfigurationMySystemBase configuration,
                                                       Jeton jeton,
                                                       bool isInitialiser)
      : base(callBack, configuration, jeton, isInitialiser)
    {
    }


    public static PersistanceMySystemClientLectureEcriture InstancierLectureEcriture(IServicePersistanceMySystemCallBack callBack,
                                                                                     ConfigurationMySystemBase configuration,
                                                                                     Jeton jeton,
                                                                                     bool isInitialiser)
    {
      return new PersistanceMySystemClientLectureEcriture(callBack, configuration, jeton, isInitialiser);
    }

    /// <summary>
    /// Saves in a fixed order: project tree, lookup tables, dictionary, translations, project info,
    /// then publications if they changed. The first failure returns immediately, so later steps are
    /// not attempted.
    /// </summary>
    public IRetourAvecErreur EnregistrerElementsCharged(ProjetData projet, bool isPublicationModified)
    {
      IRetourAvecErreur ret = EnregistrerProjet(projet, false);
      if (!ret.IsOperationReussie)
      {
        return ret;
      }

      foreach (TableCorrespondance tableCorrespond in projet.ReadOnlyTablesCorrespondance)
      {
        ret = EnregistrerTableCorrespondance(true, tableCorrespond);
        if (!ret.IsOperationReussie)
        {
          return ret;
        }
      }

      ret = EnregistrerDictionnaire(projet);
      if (!ret.IsOperationReussie)
      {
        return ret;
      }

      ret = EnregistrerInternationalisation(projet);
      if (!ret.IsOperationReussie)
      {
        return ret;
      }

      ret = EnregistrerProjectInf(projet);
      if (!ret.IsOperationReussie)
      {
        return ret;
      }

      // Publications are only rewritten when the caller reports they changed.
      if (isPublicationModified)
      {
        ret = EnregistrerModelManagement(projet.DossierPublies);
        if (!ret.IsOperationReussie)
        {
          return ret;
        }
      }

      return RetourAvecErreur.OperationReussie;
    }

    public RetourAvecErreur EnregistrerDictionnaire(ProjetData projet)
    {
      var groupeDico = new GroupePersistantDico(projet.Cle);
      projet.SaveDictionnaire(groupeDico);

      // Only the project dictionary group is sent to storage. If the project produced no such
      // group, nothing is written and success is returned.
      var groupeDicoProjet = groupeDico.GetGroupeListAndRemove(ServiceDicoProjet.Cle);

      if (groupeDicoProjet != null)
      {
        return _ServicePersistanceMySystem.EnregistrerProjectDictionnaire(groupeDicoProjet.ToGroupePersistantBinaire(), EnumTypeStockageFichier.Binaire);
      }

      return RetourAvecErreur.OperationReussie;
    }

    private RetourAvecErreur EnregistrerInternationalisation(Projet projet)
    {
      var groupeInternat = new GroupePersistantDico(projet.InternationalisationProjet.Cle);
      projet.InternationalisationProjet.Enregistrer(groupeInternat, EnumEnregistrerArgs.EnregistrementTournage);
      return _ServicePersistanceMySystem.EnregistrerProjectInternationalisation(groupeInternat.ToGroupePersistantBinaire());
    }

    public IRetourAvecErreur EnregistrerProjet(Projet projet, bool isForcerEnregistrement, bool isEnregistrerAncetre = false)
    {
      return EnregistrerItemProjet(projet, isForcerEnregistrement, isEnregistrerAncetre, EnumEnregistrerArgs.EnregistrementTournage);
    }

    public IRetourAvecErreur EnregistrerItemProjet(ItemProjetBase ip, 
                                                   bool isForcerEnregistrement, 
                                                   bool isEnregistrerAncetre = false, 
                                                   EnumEnregistrerArgs args = EnumEnregistrerArgs.EnregistrementTournage)
    {
      IRetourAvecErreur ret;
      // Only items of type Modele, Dossier or Connexion are written here; any other type just has
      // its flag cleared.
      if (ip.IsModified || isForcerEnregistrement)
      {
        switch (ip.ItemProjetType)
        {
          case EnumItemProjetType.Modele:
            var modele = (Modele)ip;
            // The model and its connection are loaded before saving, so the serialized content is
            // complete.
            ret = ChargerModeleEtConnexion(modele, false, true);
            if (!ret.IsOperationReussie)
            {
              return ret;
            }

            ret = EnregistrerModeleNiveaux(modele, 0, isEnregistrerAncetre, args);

            if (!ret.IsOperationReussie)
            {
              return ret;
            }
            break;
          case EnumItemProjetType.Dossier:
            ret = EnregistrerDossierSeul((Dossier)ip, args);
            if (!ret.IsOperationReussie)
            {
              return ret;
            }
            break;
          case EnumItemProjetType.Connexion:
            var connexion = (ConnexionBase)ip;
            ret = ChargerConnexion(connexion, true, false);
            if (!ret.IsOperationReussie)
            {
              return ret;
            }
            ret = EnregistrerConnexion(connexion, args);
            if (!ret.IsOperationReussie)
            {
              return ret;
            }
            break;
        }
      }
      // The flag is cleared even when nothing was written because the item was unmodified and
      // saving was not forced.
      ip.IsModified = false;


      // Children of a folder are visited whether or not the folder itself was saved, so modified
      // items deep in the tree are still saved. The first child failure stops the walk and leaves
      // later siblings unvisited.
      var dossierImbrique = ip as Dossier;
      if (dossierImbrique != null)
      {
        foreach (ItemProjetBase it in dossierImbrique)
        {
          ret = EnregistrerItemProjet(it, isForcerEnregistrement, isEnregistrerAncetre, args);
          if (!ret.IsOperationReussie)
          {
            return ret;
          }
        }
      }
      return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Deletes recursively. A connection is checked before the general folder case because a
    /// connection is also a Dossier; it is removed in a single call without visiting its children.
    /// </summary>
    public RetourAvecErreur SupprimerItemProjet(ItemProjetBase ip, string nom, bool isSupprimerDonnees)
    {
      var modele = ip as Modele;
      if (modele != null)
      {
        return _ServicePersistanceMySystem.SupprimerModele(modele.Identifiant, ((ItemProjetBase)modele.Parent).Identifiant, modele.GetPathDossier(false), nom, modele.InfoExtension.Heritage.GetNiveauHeritage(), Jeton, isSupprimerDonnees);
      }
      var dossier = ip as Dossier;
      if (dossier != null)
      {
        if (dossier is ConnexionBase)
        {
          return _ServicePersistanceMySystem.SupprimerConnexion(ip.Identifiant, ip.Parent.Identifiant, ip.GetPathDossier(false), nom, Jeton);
        }
        // Child deletion results are ignored, so a failing child does not stop deletion of its
        // siblings or of the folder itself.
        foreach (var connex in dossier.Liste)
        {
          SupprimerItemProjet(connex, connex.Nom, isSupprimerDonnees);
        }
        return _ServicePersistanceMySystem.SupprimerDossier(ip.Identifiant, ip.Parent.Identifiant, ip.GetPathDossier(false), nom, Jeton);
      }
      // Items that are neither models nor folders are treated as deleted without calling the
      // service.
      return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Every publication folder is serialized and sent in one call. An empty collection still calls
    /// the service with an empty list.
    /// </summary>
    public RetourAvecErreur EnregistrerModelManagement(IReadOnlyCollection<DossierPublied> dossiers)
    {
      var listGroupes = new List<GroupePersistantBinaire>();

      foreach (DossierPublied dossier in dossiers)
      {
        GroupePersistantDico grp = new GroupePersistantDico(dossier.Cle);
        dossier.Enregistrer(grp, EnumEnregistrerArgs.EnregistrementTournage);
        listGroupes.Add(grp.ToGroupePersistantBinaire());
      }

      return _ServicePersistanceMySystem.EnregistrerModelManagement(listGroupes, EnumTypeStockageFichier.Binaire, Jeton);
    }

    private RetourAvecErreur EnregistrerModeleNiveaux(Modele modele, int niveauEnregistre, bool isEnregistrerAncetre, EnumEnregistrerArgs args)
    {
      try
      {
        modele.SetNiveauAEnregistrer(niveauEnregistre);

        // A locked model, or any ancestor level above 0, is stored as text rather than binary.
        bool isForcerAncestor = modele.IsVerrouilled || niveauEnregistre != 0;

        GroupePersistantBinaire droit = modele.Droit.Enregistrer(EnumEnregistrerArgs.Binaire);

        // Level 0 stores the model's own inheritance level. Higher levels count down from it, so
        // with inheritance level 3, passes 0, 1, 2 and 3 store levels 3, 2, 1 and 0.
        var niveau = niveauEnregistre <= 0 ? modele.InfoExtension.Heritage.GetNiveauHeritage() : modele.InfoExtension.Heritage.GetNiveauHeritage() - niveauEnregistre;

        RetourAvecErreur ret = _ServicePersistanceMySystem.EnregistrerModele(new ItemPersistantBinaire(modele.Identifiant, modele.Nom, modele.GetPathDossier(false), modele.Parent?.Identifiant, modele.Enregistrer(args)), droit, niveau, isForcerAncestor ? EnumTypeStockageFichier.XML : EnumTypeStockageFichier.Binaire, 
                                                                               Jeton, isEnregistrerAncetre);
        if (!ret.IsOperationReussie)
        {
          return ret;
        }

        // Recursion stops once the pass number reaches the inheritance level, so a model with
        // level N is saved N + 1 times. Later passes always use EnregistrementTournage, not the
        // caller's args.
        if (isEnregistrerAncetre && niveauEnregistre < modele.InfoExtension.Heritage.GetNiveauHeritage())
        {
          return EnregistrerModeleNiveaux(modele, niveauEnregistre + 1, true, EnumEnregistrerArgs.EnregistrementTournage);
        }

        return RetourAvecErreur.OperationReussie;
      }
      finally
      {
        // Runs on every exit, including a failed save or an exception, so the model never keeps a
        // stale level; -1 resets the level set on entry.
        modele.SetNiveauAEnregistrer(-1);
      }

    }

    public Task<RetourAvecErreur> ViderCacheProjetAsync()
    {
      return _ServicePersistanceMySystem.ViderCacheProjetAsync();
    }

    public RetourAvecErreur EnregistrerETLModele(Modele modele)
    {
      var itemPersist = new ItemPersistantBinaire(modele.Identifiant, modele.Nom, modele.GetPathDossier(false), modele.Parent?.Identifiant, modele.CreerGroupePourETL().ToGroupePersistantBinaire());
      return _ServicePersistanceMySystem.EnregistrerInfoETLModele(itemPersist, EnumTypeStockageFichier.Binaire, Jeton);
    }


    private RetourAvecErreur EnregistrerDossierSeul(Dossier dossier, EnumEnregistrerArgs args)
    {
      var itemPersist = new ItemPersistantBinaire(dossier.Identifiant, dossier.Nom, dossier.GetPathDossier(false), dossier.Parent?.Identifiant, dossier.Enregistrer(args));
      GroupePersistantBinaire droit = ((ItemProjetBase)dossier).Droit.Enregistrer(args);
      return _ServicePersistanceMySystem.EnregistrerDossier(itemPersist, droit, EnumTypeStockageFichier.Binaire, Jeton);
    }


    public RetourAvecErreur RenommerTableCorrespondance(TableCorrespondance table, string nouveauNom)
    {
      return _ServicePersistanceMySystem.RenommerTableCorrespondance(table.Nom, nouveauNom, Jeton);
    }

    protected RetourAvecErreur EnregistrerTableCorrespondance(bool isPrevenirAutreUsers, TableCorrespondance table)
    {
      RetourAvecErreur ret = _ServicePersistanceMySystem.EnregistrerTableCorrespondance(isPrevenirAutreUsers, table.Nom, table.Enregistrer(EnumEnregistrerArgs.EnregistrementTournage), ((IPersistableFichier)table).TypeStockageFichier, Jeton);
      // The flag is cleared even when the save failed, so a failed table is not retried on the
      // next save of modified items.
      table.IsModified = false;
      return ret;
    }

    public RetourAvecErreur AjouterTableCorrespondance(TableCorrespondance table)
    {
      var ret = _ServicePersistanceMySystem.AjouterTableCorrespondance(table.Nom, table.Enregistrer(EnumEnregistrerArgs.EnregistrementTournage), ((IPersistableFichier)table).TypeStockageFichier, Jeton);
      // As with saving, the flag is cleared whatever the service returned.
      table.IsModified = false;
      return ret;
    }

    public RetourAvecErreur SupprimerTableCorrespondance(TableCorrespondance table)
    {
      return _ServicePersistanceMySystem.SupprimerTableCorrespondance(table.Nom, Jeton);
    }

#if NOYAU_AUTRE_VERSION
    /// <summary>
    /// Migration loads everything from the old format first and aborts only if that load fails
    /// outright. After that, each save step collects its errors and carries on, so one failing part
    /// does not block the others.
    /// </summary>
    public RetourAvecListErreur<string> MigrerProjetVersPink(ProjetData projet, string cheminDestinationMigration, string cheminMySystemDepart)
    {
      RetourAvecListErreur<string> ret = MigrerDonneesProjet(projet, cheminDestinationMigration, cheminMySystemDepart);
      if (!ret.IsOperationReussie)
      {
        return ret;
      }

      // The storage root is switched to the destination before any save, so everything below is
      // written there. Without a destination, or with a non-local configuration, the current root
      // is kept.
      if (!string.IsNullOrEmpty(cheminDestinationMigration))
      {
        var configLocal = _Configuration as ConfigurationMySystemLocal;
        if (configLocal != null)
        {
          configLocal.SetCheminMySystem(cheminDestinationMigration);
        }
      }

      foreach (ItemProjetBase item in projet.Enumerer())
      {
        item.PostMigration();
      }

      //Enregistrement du projet
      IRetourAvecErreur rtn = EnregistrerProjet(projet, true);
      if (!rtn.IsOperationReussie)
      {
        ret.Erreurs.Add(rtn.ToRetourAvecErreur());
      }

      //Enregistrement des utilisateurs
      rtn = EnregistrerUtilisateurs(projet.GestionUtilisateurs, true, false); 
      if (!rtn.IsOperationReussie)
      {
        ret.Erreurs.Add(rtn.ToRetourAvecErreur());
      }

      //et le dictionnaires
      rtn = EnregistrerDictionnaire(projet);
      if (!rtn.IsOperationReussie)
      {
        ret.Erreurs.Add(rtn.ToRetourAvecErreur());
      }

      //et le projectInf
      rtn = EnregistrerProjectInf(projet);
      if (!rtn.IsOperationReussie)
      {
        ret.Erreurs.Add(rtn.ToRetourAvecErreur());
      }

      //et les publications
      rtn = EnregistrerModelManagement(projet.DossierPublies);
      if (!rtn.IsOperationReussie)
      {
        ret.Erreurs.Add(rtn.ToRetourAvecErreur());
      }

      //Il faut ajouter les tables de correspondances usines et les views 
      ret.Erreurs.AddRange(EnregistrerToutesTablesCorrespondance(false, projet, true));

      //Enregistrement des connexions
      ret.Erreurs.AddRange(EnregistrerErreursProjet(projet));

      return ret;
    }
#endif

#if NOYAU_AUTRE_VERSION
    private List<RetourAvecErreur> EnregistrerToutesTablesCorrespondance(bool isPrevenirAutreUsers, ProjetData projet, bool enregistrerTousTables)
    {
      var retours = new List<RetourAvecErreur>();

      var tables = enregistrerTousTables
                   ? projet.ReadOnlyTablesCorrespondance :
                       projet.ReadOnlyTablesCorrespondance.Where(t => !t.IsMemoryStorage);


      foreach (var tableCorrespond in tables)
      {
        var rt = EnregistrerTableCorrespondance(isPrevenirAutreUsers, tableCorrespond);
        if (!rt.IsOperationReussie)
        {
          retours.Add(rt);
        }
      }
      return retours;
    }
#endif

#if NOYAU_AUTRE_VERSION
    private IEnumerable<RetourAvecErreur> EnregistrerErreursProjet(ProjetData projet)
    {
      return new ConnexionMigrationProtocole(this)
      {
        Projet = projet,
      }.Execute();
    }
#endif

#if NOYAU_AUTRE_VERSION
    /// <summary>
    /// A failure to load a connection, a folder, a model with its connection, or the users aborts
    /// the migration. Other load failures are collected, and loading continues.
    /// </summary>
    private RetourAvecListErreur<string> MigrerDonneesProjet(ProjetData projet, string cheminDestinationMigration, string cheminMySystemDepart)
    {
      IRetourAvecErreur ret;
      var retourErreur = new RetourAvecListErreur<string>(String.Empty);
      var connexions = new List<ConnexionBaseDeDonnee>();
      foreach (ConnexionBaseDeDonnee connexParcourue in ItemProjetHelper.EnumererArbreConnexionBaseDeDonnee(projet))
      {
        ret = ChargerConnexion(connexParcourue, true, false);
        if (!ret.IsOperationReussie)
        {
          return new RetourAvecListErreur<string>(ret.ToRetourAvecErreur());
        }

        foreach (Dossier dossier in connexParcourue.Enumerer().Where(ip=>ip.ItemProjetType == EnumItemProjetType.Dossier).OfType<Dossier>())
        {
          ret = ChargerDossierGray(dossier);
          if (!ret.IsOperationReussie)
          {
            return new RetourAvecListErreur<string>(ret.ToRetourAvecErreur());
          }
        }

        foreach (Modele modeleParcouru in ItemProjetHelper.EnumererArbreModele(connexParcourue))
        {
          ret = ChargerProgrammeModele(modeleParcouru, projet);
          // When the model program cannot be loaded, the model is skipped with an error recorded
          // and the loop moves on to the next model.
          if (ret.IsOperationReussie)
          {
            ret = ChargerModeleEtConnexion(modeleParcouru, false, true);
            if (!ret.IsOperationReussie)
            {
              return new RetourAvecListErreur<string>(ret.ToRetourAvecErreur());
            }
            modeleParcouru.AffecterTableModeleSourceDW(projet);

            ReinitialiserZoom(modeleParcouru);

            NormaliserTablesSql(modeleParcouru.Tables, connexParcourue);

            //Pour les fichiers seulement mais aussi pour mySql
            var modeleFichier = modeleParcouru as ModeleFichier;
            if (modeleFichier != null)
            {

              // Without a destination path, source files stay relative to the starting path.
              ret = DeplacerFichierSourceModele(modeleFichier, cheminMySystemDepart, string.IsNullOrEmpty(cheminDestinationMigration) ? cheminMySystemDepart : cheminDestinationMigration);

              if (ret.IsOperationReussie)
              {
                var serviceFichier = _ServicePersistanceMySystem as ServicePersistanceMySystemFichierBase;
                // Only MySql file models, on a file-based storage service, get their configuration
                // migrated into a per-model subfolder under the result root.
                if (modeleFichier.GetTypeModele() == EnumTypeModele.MySql &&
                    serviceFichier != null)
                {
                  var pathRacineResultat = string.IsNullOrEmpty(cheminDestinationMigration) ? cheminMySystemDepart : cheminDestinationMigration;
                  var pathMyEasyHistory = ConfigurationMySystemLocal.CheminDonneeConfigurationFichier();
                  var cheminSousDossier = PathHelper.Combiner(pathRacineResultat, pathMyEasyHistory, modeleFichier.GetNomDossierDataUnique());
                  ret = modeleFichier.Configuration.MigrerDepuisGray(cheminSousDossier);

                  if (!ret.IsOperationReussie)
                  {
                    retourErreur.Erreurs.Add(ret.ToRetourAvecErreur());
                  }
                }
              }
              else
              {
                retourErreur.Erreurs.Add(ret.ToRetourAvecErreur());
              }
            }
          }
          else
          {
            retourErreur.Erreurs.Add(ret.ToRetourAvecErreur());
          }
        }

        // Connections of folder type are collected here and turned into plain folders once all
        // loading is finished, so the tree is not changed while it is being enumerated.
        if (connexParcourue.ConnexionType == EnumConnexion.Dossier)
        {
          connexions.Add(connexParcourue);
        }
      }

      ret = ChargerDictionnairesProjet(projet);
      if (!ret.IsOperationReussie)
      {
        retourErreur.Erreurs.Add(ret.ToRetourAvecErreur());
      }

      //Permet de créer le dossier Users à la racine. Il peut y en avoir plusieurs dans le cas de dossier importés
      foreach (ConnexionBaseDeDonnee connex in connexions)
      {
        var newDossier = new Dossier(projet) { Nom = connex.Nom };
        newDossier.SetProprietesGray(connex.ProprietaireMigrationGray, connex.IsVisisbleMigrationGray);
        newDossier.Liste.AddRange(connex.Liste);
        foreach (ItemProjetBase ip in connex)
        {
          ip.Parent = newDossier;
        }
        projet.Liste.Remove(connex);
        projet.Liste.Add(newDossier);
      }

      //Générer l'ID des items qui n'en ont pas, exemple : le dossier Users
      foreach (ItemProjetBase ip in ItemProjetHelper.EnumererArbreItemProjet(projet))
      {
        if (string.IsNullOrEmpty(ip.Identifiant))
        {
          projet.GenererEtModifierId(ip, false);
        }
      }

      foreach (TableCorrespondance tableCorrespondance in projet.ReadOnlyTablesCorrespondance)
      {
        ret = ChargerTableCorrespondance(tableCorrespondance, null);
        if (!ret.IsOperationReussie)
        {
          retourErreur.Erreurs.Add(ret.ToRetourAvecErreur());
        }
      }
      ret = ChargerUtilisateurs(projet.GestionUtilisateurs);
      if (!ret.IsOperationReussie)
      {
        return new RetourAvecListErreur<string>(ret.ToRetourAvecErreur());
      }

      //Pour les filtres, les variables des filtres sont à charger différées en mémoire
      foreach (Utilisateur item in projet.GestionUtilisateurs.Utilisateurs)
      {
        foreach (FiltreUtilisateur filtreUtilisateur in item.FiltreWhere.Enumerer().OfType<FiltreUtilisateur>())
        {
          filtreUtilisateur.ChargerChampsDiffere();
        }
      }

      foreach (UtilisateurGroupe groupe in projet.GestionUtilisateurs.Groupes)
      {
        foreach (FiltreUtilisateur filtreUtilisateur in groupe.FiltreWhere.Enumerer().OfType<FiltreUtilisateur>())
        {
          filtreUtilisateur.ChargerChampsDiffere();
        }
      }
      return retourErreur;
    }
#endif

  }
}
