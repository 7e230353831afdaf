using System.IO.Compression;
using MyBuilder.BI.BI.Classe.Constantes;
using MyBuilder.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.BI.BI.Classe;

/// <summary>
/// Keeps the sources of the open workbook inside it (for its caller, ManagerInstanceEnCours), as the builder
/// keeps its reports there: in cell comments written by the report comment persistence, on the workbook's sheet named
/// StringConstante.Provider, one row a source, its group (keyed by its persistence name) in the first column and its
/// model complement in the second. The workbook read is the one given; the others are the open workbook.
/// </summary>
internal sealed class InstanceEnCoursHelper
{
  private const string FEUILLE = StringConstante.Provider;
  private const string COLONNE_SOURCE = "A";
  private const string COLONNE_COMPLEMENT = "B";

  private static readonly PersistanceReport _Persistance = new();

  internal RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerProviders(TableurBase tableur)
  {
    return RetourAvecErreurHelper.Create(LireLignes(tableur).Select(l => l.Source));
  }

  internal void SupprimerSourceProvider(string nom)
  {
    Ecrire(nom, tableur =>
    {
      var ligne = LireLignes(tableur).FirstOrDefault(l => l.Source.Cle == nom);
      if (ligne.Ligne > 0)
      {
        tableur.GetRange(FEUILLE, COLONNE_SOURCE + ligne.Ligne)!.Commentaire = null;
        tableur.GetRange(FEUILLE, COLONNE_COMPLEMENT + ligne.Ligne)!.Commentaire = null;
      }
    });
  }

  internal RetourAvecErreur EnregistrerSourceProvider(GroupePersistantDico groupe, string nom)
  {
    return Ecrire(nom, tableur => EcrireCellule(tableur, COLONNE_SOURCE, nom, ToGroupeNomme(groupe, nom)));
  }

  internal RetourAvecErreur<GroupePersistantDico> ChargerComplementModeleSource(string nom)
  {
    using var connexion = SeConnecter();
    if (!connexion.IsOperationReussie)
      return connexion.ToRetour<GroupePersistantDico>();

    var ligne = LireLignes(connexion.Retour).FirstOrDefault(l => l.Source.Cle == nom);
    var commentaire = ligne.Ligne > 0 ? connexion.Retour.GetRange(FEUILLE, COLONNE_COMPLEMENT + ligne.Ligne)?.Commentaire : null;
    return RetourAvecErreurHelper.Create(string.IsNullOrEmpty(commentaire) ? null : Lire(commentaire));
  }

  internal RetourAvecErreur EnregistrerComplementModeleSource(GroupePersistantDico groupe, string nom)
  {
    return Ecrire(nom, tableur => EcrireCellule(tableur, COLONNE_COMPLEMENT, nom, groupe));
  }

  /// <summary>
  /// The source as the file persistence exports one (a zip holding its group under its persistence name), with the
  /// workbook itself when asked.
  /// </summary>
  internal RetourAvecErreur ExporterSource(string filename, string nom, bool isInclureModeleSource, string cheminFichierSource)
  {
    using var connexion = SeConnecter();
    if (!connexion.IsOperationReussie)
      return connexion.ToRetourAvecErreur();

    var ligne = LireLignes(connexion.Retour).FirstOrDefault(l => l.Source.Cle == nom);
    if (ligne.Ligne <= 0)
      return new RetourAvecErreur(false, nom);

    try
    {
      File.Delete(filename);
      using var zip = ZipFile.Open(filename, ZipArchiveMode.Create);
      using (var writer = new StreamWriter(zip.CreateEntry(nom + "/.mpk").Open()))
        writer.Write(ConvertisseurToXML.ToXML(ligne.Source));
      if (isInclureModeleSource)
        zip.CreateEntryFromFile(cheminFichierSource, Path.GetFileName(cheminFichierSource));
      return RetourAvecErreur.OperationReussie;
    }
    catch (System.Exception ex)
    {
      return new RetourAvecErreur(ex);
    }
  }

  private static RetourAvecErreurDisposable<TableurBase> SeConnecter()
    => FabriqueTableur.SeConnecter(TableurApplication.Tableur, default(EnumFiger), true, false);

  private static RetourAvecErreur Ecrire(string nom, Action<TableurBase> ecriture)
  {
    using var connexion = SeConnecter();
    if (!connexion.IsOperationReussie)
      return connexion.ToRetourAvecErreur();

    if (!connexion.Retour.IsFeuilleExiste(FEUILLE))
      connexion.Retour.CreerFeuille(FEUILLE, null);
    ecriture(connexion.Retour);
    return RetourAvecErreur.OperationReussie;
  }

  private static void EcrireCellule(TableurBase tableur, string colonne, string nom, GroupePersistantDico groupe)
  {
    var lignes = LireLignes(tableur).ToList();
    var ligne = lignes.FirstOrDefault(l => l.Source.Cle == nom).Ligne;
    if (ligne <= 0)
    {
      ligne = lignes.Count == 0 ? 1 : lignes.Max(l => l.Ligne) + 1;
      if (colonne != COLONNE_SOURCE)
        tableur.GetRange(FEUILLE, COLONNE_SOURCE + ligne)!.Commentaire = _Persistance.GenererCommentaire(new GroupePersistantDico(nom));
    }
    tableur.GetRange(FEUILLE, colonne + ligne)!.Commentaire = _Persistance.GenererCommentaire(groupe);
  }

  /// <summary>The row's group as ManagerInstanceEnCours reads it: keyed by the persistence name, the source under Provider.</summary>
  private static GroupePersistantDico ToGroupeNomme(GroupePersistantDico groupe, string nom)
  {
    groupe.Cle = StringConstante.Provider;
    var groupeNomme = new GroupePersistantDico(nom);
    groupeNomme.Add(groupe);
    return groupeNomme;
  }

  /// <summary>The sources of the sheet, in row order: each row's first-column comment read back.</summary>
  private static IEnumerable<(int Ligne, GroupePersistantDico Source)> LireLignes(TableurBase tableur)
  {
    if (!tableur.IsFeuilleExiste(FEUILLE))
      return [];

    return tableur.EnumererCommentaires(false)
      .Where(c => c.Item1.NomFeuille == FEUILLE && c.Item1.Colonne == 1)
      .Select(c => (c.Item1.Ligne, Source: Lire(c.Item2)))
      .Where(c => c.Source != null)
      .OrderBy(c => c.Ligne)
      .ToList();
  }

  private static GroupePersistantDico? Lire(string commentaire)
  {
    var retour = PersistanceReport.CreerGroupeDicoDepuisCommentaireStatic(commentaire, false);
    return retour.IsOperationReussie ? retour.Retour.Item1 : null;
  }
}
