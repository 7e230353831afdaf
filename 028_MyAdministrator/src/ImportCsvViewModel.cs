using MyAdministrator.BI.Classe;
using MyAdministrator.BI.Interface;
using MyAdministrator.BI.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Classe;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static MyTranslation.FW.Traduction;

/// <summary>
/// Définit le(s) donnée(s) qui seront importé(s).
/// </summary>
/// <typeparam name="T0">La structure du fichier csv</typeparam>
/// <typeparam name="T1">Le type d'entité contenu dans le fichier csv</typeparam>
/// <typeparam name="T2">L'interface de l'entité contenu dans le fichier csv</typeparam>
internal sealed class ImportCsvViewModel<T0, T1, T2> : ImportViewModel
    where T0 : StructureCsvBase<T1>
    where T2 : IElementImport
{
    #region Fields

    /// <summary>
    /// Le serveur de configuration
    /// </summary>
    private readonly ConfigurationServeur _configuration = null;

    /// <summary>
    /// La source du projet
    /// </summary>
    private readonly SourceProjetClient _source = null;

    /// <summary>
    /// Le service de sérialisation.
    /// </summary>
    private readonly ServiceSerialisationClient _serviceSerialisationClient = null;

    /// <summary>
    /// Le compte système en cours.
    /// </summary>
    private readonly CompteSysteme _compteSysteme = null;

    /// <summary>
    /// Definit le type de l'import spécifique afin d'appeler les fonctions qui ne sont pas publiques.
    /// </summary>
    private ImportCsvBase<T0, T1, T2> _import = null;

    /// <summary>
    /// Le structure de csv
    /// </summary>
    private readonly StructureCsvBase<T1> _structure = null;

    /// <summary>
    /// La liste avec les colonnes.
    /// </summary>
    private readonly IReadOnlyList<ColonneCsv> _colonnes = null;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Gets a value indicating whether la mise à jour des entités existantes est possible
    /// </summary>
    public override bool IsMettreAJourEntitesExistantesVisible => _structure.IsMiseAJourPossible;

    /// <summary>
    /// Gets le titre de la fenêtre
    /// </summary>
    public override string TitreFenetre => _structure switch
    {
        StructureAttributProjet => rs_ModifierAttributsUtilisateurDepuisFichierCsv,
        StructureAttributGroupeProjet => rs_ModifierAttributsGroupeDepuisFichierCsv,
        StructureGroupeLicence => rs_AjouterModifierGroupesDepuisFichierCsv,
        StructureGroupeProjet => rs_AjouterModifierGroupesDepuisFichierCsv,
        StructureUtilisateurLicence => rs_AjouterModifierUtilisateursLicenceDepuisFichierCsv,
        StructureUtilisateurProjet => rs_AjouterModifierUtilisateursProjetDepuisFichierCsv,
        _ => rs_AjouterModifierUtilisateursProjetDepuisFichierCsv,
    };

    /// <summary>
    /// Gets le libellé de mise à jour des entités existantes (checkbox)
    /// </summary>
    public override string LibelleIsMettreAJourEntitesExistantes => _structure switch
    {
        StructureAttributProjet => rs_MettreAJourAttributsUtilisateursExistants,
        StructureAttributGroupeProjet => rs_MettreAJourAttributsGroupesExistants,
        StructureGroupeLicence => rs_MettreAJourGroupeUtilisateursExistants,
        StructureGroupeProjet => rs_MettreAJourGroupeUtilisateursExistants,
        StructureUtilisateurLicence => rs_MettreAJourUtilisateursExistants,
        StructureUtilisateurProjet => rs_MettreAJourUtilisateursExistants,
        _ => rs_MettreAJourUtilisateursExistants,
    };

    #endregion Properties

    #region Constructeur

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="ImportCsvViewModel{T0, T1, T2}"/>
    /// </summary>
    internal ImportCsvViewModel(StructureCsvBase<T1> structure, ConfigurationServeur configuration, ServiceSerialisationClient serviceSerialisationClient, CompteSysteme compte)
    {
        // This constructor leaves _source null, so only the licence structures can be imported
        // through it; the project structures in GetImportType dereference _source.
        _configuration = configuration;
        _serviceSerialisationClient = serviceSerialisationClient;
        _compteSysteme = compte;
        _structure = structure;
        // The column list fixes both the expected header, in order, and the column count that
        // every data line must match.
        _colonnes = _structure.GetStructure();
        Colonnes = new ObservableCollection<ColumnViewModel>(_colonnes.Select(x => new ColumnViewModel(x)));
    }

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="ImportCsvViewModel{T0, T1, T2}"/>
    /// </summary>
    internal ImportCsvViewModel(StructureCsvBase<T1> structure, SourceProjetClient source)
    {
        // This constructor leaves the serialisation service and system account null, so it suits
        // the project structures rather than the licence ones.
        _source = source;
        _configuration = source.Configuration;
        _structure = structure;
        _colonnes = _structure.GetStructure();
        Colonnes = new ObservableCollection<ColumnViewModel>(_colonnes.Select(x => new ColumnViewModel(x)));
    }

    #endregion Constructeur

    #region Methodes

    /// <summary>
    /// Récupère le résultat de l'import avec les différentes actions à effectuer ou les erreurs rencontrées.
    /// </summary>
    /// <returns>Le resultat avec la liste des objets à créer, à modifier, ceux qui ont une structure correcte mais pas exploitables, ceux avec une structure correcte et exploitables et le mapping des licences.</returns>
    public RetourAvecErreurEtWarning<(List<T1> objetACree, List<T1> objetAModifier, List<T1> objetAvecStructureCorrecteEtPostTraitementInapplicable, List<T1> objetAvecStructureCorrecteEtPostTraitementApplicable, Dictionary<(EnumLicence, bool), int>)> RunImport()
    {
        // Only valid after a simulation has run, because _import is created in
        // VerifierEtTransformerLignes; before that it is null.
        return _import.Importer();
    }

    /// <summary>
    /// Initialiser les données nécessaires à l'import.
    /// </summary>
    private IImportCsv GetImportType()
    {
        // Ticking the option to update existing entities switches the import mode from Import to
        // Largage; only the licence and project-user imports receive this mode.
        EnumTypeImport type = EnumTypeImport.Ajout;
        if (IsMettreAJourEntitesExistantes)
        {
            type = EnumTypeImport.AjoutEtMAJ;
        }

        // Each structure type maps to its own import class; the result is later cast to
        // ImportCsvBase<T0, T1, T2>, so the class chosen must match the generic arguments.
        return _structure switch
        {
            StructureAttributProjet => new ImportUtilisateurAttributProjet(_source, _configuration, _source.PersistanceProjet.Projet.GestionUtilisateurs, _source.PersistanceProjet.Projet.Attributs),
            StructureAttributGroupeProjet => new ImportGroupeAttributProjet(_source, _configuration, _source.PersistanceProjet.Projet.GestionUtilisateurs, _source.PersistanceProjet.Projet.Attributs),
            StructureGroupeLicence => new ImportGroupeLicence(_configuration, _serviceSerialisationClient, _compteSysteme, type),
            StructureGroupeProjet => new ImportUtilisateurGroupeProjet(_source, _configuration, _source.PersistanceProjet.Projet.GestionUtilisateurs),
            StructureUtilisateurLicence => new ImportUsersLicence(_serviceSerialisationClient, _compteSysteme, type, _configuration),
            StructureUtilisateurProjet => new ImportUtilisateurProjet(_source, _configuration, _source.PersistanceProjet.Projet, type, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon()),
            _ => throw new MyCore.FW.Classe.InterneException($"L'import de données {typeof(T0).Name} n'est pas implémenté."),
        };
    }

    /// <summary>
    /// Vérifie les données du fichier csv et les transforme en objet T0
    /// </summary>
    /// <returns>Un reusltat avec erreur et warning</returns>
    private RetourAvecListErreur VerifierEtTransformerLignes(List<List<string>> lignesAvecCellules)
    {
        // The import object is rebuilt on every check so that it picks up the current state of the
        // update option.
        _import = (ImportCsvBase<T0, T1, T2>)GetImportType();
        return _import.VerifierEtTransformerLignes(lignesAvecCellules);
    }

    /// <summary>
    /// Action asynchrone de simulation de l'import.
    /// </summary>
    private async void NSimuler()
    {
        // Errors are reset before reading, so a new simulation never shows the errors of a
        // previous file.
        LoadingMessage = rs_RecuperationDonneesFichierEnCours;
        IsLoading = true;
        CountErreurs = 0;
        Erreurs = null;
        IsOngletErreursSelected = false;
        // async void: an exception escaping here would not be observed by the caller, which is why
        // CreateAndVerifyDataTable catches its own failures.
        await CreateAndVerifyDataTable();
        IsLoading = false;
        LoadingMessage = null;
    }

    /// <summary>
    /// Créer la datatable à partir du fichier csv et vérifie les erreurs.
    /// </summary>
    private async Task CreateAndVerifyDataTable()
    {
        (DataTable dt, List<List<string>> lignes, RetourAvecListErreur retourBrutCsv) = ReadAndBuildCsv(_colonnes, CheminFichier);
        // The table is published before verification, so the grid shows the file even when the
        // checks later fail.
        DonneesImport = dt;
        try
        {
            LoadingMessage = rs_VerificationDonneesFichierEnCours;
            // Verification runs off the UI thread; the await returns to it before the error
            // properties are set.
            RetourAvecListErreur retour = await Task.Run(() => VerifierEtTransformerLignes(lignes));
            if (!retour.IsOperationReussie)
            {
                // Only the failed entries are copied, so successes never count as errors.
                retourBrutCsv.AddRange(retour.Erreurs.Where(x => !x.IsOperationReussie));
            }
        }
        catch (Exception ex)
        {
            // A crash during verification becomes an ordinary error line, which blocks
            // OkCanExecute.
            retourBrutCsv.Add(new RetourAvecErreur(ex));
        }

        CountErreurs = retourBrutCsv.Erreurs.Count;
        // Each error shows its message, followed by "|", a line break and the detail when a detail
        // exists.
        Erreurs = retourBrutCsv.Erreurs.Count > 0 ? string.Join(Environment.NewLine, retourBrutCsv.Erreurs.Select(x => x.MessageErreur + (!string.IsNullOrEmpty(x.DetailErreur) ? "|" + Environment.NewLine + x.DetailErreur : string.Empty))) : null;
        IsOngletErreursSelected = retourBrutCsv.Erreurs.Count > 0;
    }

    /// <summary>
    /// Lit un fichier csv.
    /// </summary>
    /// <param name="colonnes">La liste attendu de colonne</param>
    /// <param name="chemin">Le chemin du fichier.</param>
    /// <returns>Même séquence de donnée dans un datatable, dans une liste et un résultat contenu des erreurs</returns>
    private static (DataTable, List<List<string>>, RetourAvecListErreur) ReadAndBuildCsv(IReadOnlyList<ColonneCsv> colonnes, string chemin)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();
        List<List<string>> lignesAvecCellules = new List<List<string>>();
        DataTable dt = new DataTable();
        foreach (ColonneCsv item in colonnes)
        {
            // The " * " marker is stripped from the column title shown in the grid, but the header
            // check below still compares against the full Libelle.
            dt.Columns.Add(new DataColumn(item.Libelle.Remplacer(" * ", string.Empty, StringComparison.OrdinalIgnoreCase), item.Format));
        }

        // ordre is the line index: 0 is the header and data lines are counted from 1.
        int ordre = 0;
        try
        {
            (bool fileExists, IEnumerable<string> lignes) = FileHelper.LireLigne(chemin, System.Text.Encoding.Default);
            if (!fileExists)
            {
                retour.Add(new RetourAvecErreur(new FileNotFoundException()));
            }
            else
            {
                foreach (string item in lignes)
                {
                    // Cells are split on "," between quotes, so each value is expected to be
                    // wrapped in double quotes.
                    string[] elts = TraitementTexte.SplitInterne(item, "\",\"", '\"', '\"').ToArray();
                    // Every line is kept in the raw list, including ones skipped below, so the raw
                    // lines and the table rows can differ in count.
                    lignesAvecCellules.Add(elts.ToList());
                    if (ordre == 0)
                    {
                        // A header with the wrong column count stops reading entirely; no data
                        // line is loaded.
                        if (elts.Length != colonnes.Count)
                        {
                            retour.Add(new RetourAvecErreur(false, string.Format(rs_FichierImportedDoitContenirXColonnes, colonnes.Count)));
                            break;
                        }

                        for (int i = 0; i < elts.Length; i++)
                        {
                            ColonneCsv col = colonnes[i];

                            string cell = elts[i];
                            // Header names are compared case-insensitively and position by
                            // position, so reordered columns are rejected.
                            if (!col.Libelle.Equals(cell, StringComparison.OrdinalIgnoreCase))
                            {
                                retour.Add(new RetourAvecErreur(false, string.Format(rs_EnteteColonneXYCorrespondPasACleAttendueZ, i, elts[i], colonnes[i].Libelle)));
                            }

                            // The loop stops at the first mismatched header, so at most one header
                            // error is reported.
                            if (retour.Erreurs.Any())
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        DataRow dtr = dt.NewRow();
                        if (elts.Length != colonnes.Count)
                        {
                            // Data lines with the wrong cell count are skipped silently, with no
                            // error added.
                            continue;
                        }

                        for (int i = 0; i < colonnes.Count; i++)
                        {
                            string value = elts.ElementAtOrDefault(i);
                            ColonneCsv col = colonnes[i];
                            if (col.Type == EnumChamp.Booleen)
                            {
                                // The column's default must itself parse with bool.Parse,
                                // otherwise the exception aborts the whole read.
                                bool cbdef = bool.Parse(col.Defaut);

                                if (!BooleanParser.TryParse(value, out bool result, cbdef))
                                {
                                    // The reported line number is ordre, so the first data line is
                                    // reported as 1.
                                    retour.Add(new RetourAvecErreur(false, string.Format(rs_ChampXDoitEtreBooleenLigneY, col.Libelle, ordre)));
                                }
                                else
                                {
                                    dtr[i] = result;
                                }
                            }
                            else
                            {
                                dtr[i] = value;
                            }
                        }

                        dt.Rows.Add(dtr);
                    }

                    ordre++;
                }
            }
        }
        catch (Exception ex)
        {
            retour.Add(new RetourAvecErreur(ex));
        }

        return (dt, lignesAvecCellules, retour);
    }

    /// <summary>
    /// Regarde si les fonctions suivantes peuvent être exécutées.
    /// </summary>
    /// <returns>Vrai si la fonction peut être exécutée.</returns>
    protected override bool OkCanExecute()
    {
        // Moving on requires no errors and a table with columns, even when the table has no rows.
        return CountErreurs == 0 && DonneesImport != null && DonneesImport.Columns.Count > 0;
    }

    /// <summary>
    /// Redéfinition de l'action de la commande suivante.
    /// </summary>
    protected override void MoveToNextStep()
    {
        Etape++;
        // The step counter is increased before the simulation, and NSimuler is not awaited.
        NSimuler();
    }

    /// <summary>
    /// Appliquer les données de l'onglet
    /// </summary>
    protected override void Appliquer()
    {
    }

    #endregion Methodes
}
