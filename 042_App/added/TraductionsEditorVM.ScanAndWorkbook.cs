using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;

/// <summary>
/// The translations window's jobs: the project's texts to translate (its models' names and their fields' names and
/// descriptions) written into each language, a workbook of one key column and one column per language written and
/// read back, and a language added.
/// </summary>
internal sealed partial class TraductionsEditorVM
{
    private bool CanImporterExecute() => !IsTravailEnCours;

    private bool CanExporterExecute() => !IsTravailEnCours && TraductionLangues.Any();

    private bool CanScannerProjetExecute() => !IsTravailEnCours && TraductionLangues.Any();

    private bool CanGererLanguesExecute() => !IsTravailEnCours;

    /// <summary>A language is added under the name the user types; a name already used is refused.</summary>
    private void GererLanguesExecute()
    {
        if (!Prompt.ShowInputDialog(Traduction.rs_Langue, Traduction.rs_AjouterUneLangue, string.Empty, out string nomLangue) || string.IsNullOrWhiteSpace(nomLangue))
            return;
        if (TraductionLangues.GetByNomOrDefault(nomLangue, t => t.NomLangue) is not null)
        {
            Prompt.ShowWarning(string.Format(Traduction.rs_Langue0NonUnique, nomLangue));
            return;
        }
        SelectedTraductionLangue = CreerTraductionLangue(nomLangue);
    }

    /// <summary>A new language holds every key of the others, untranslated.</summary>
    private TraductionLangueVM CreerTraductionLangue(string nomLangue)
    {
        Dictionary<string, string> traductions = TraductionLangues.SelectMany(t => t.Traductions).Select(t => t.Cle).Distinct().ToDictionary(cle => cle, _ => string.Empty);
        TraductionLangueVM traductionLangue = new(this.GenererIdentifiant(false, nomLangue), nomLangue, traductions);
        TraductionLangues.Add(traductionLangue);
        return traductionLangue;
    }

    /// <summary>The texts of a model to translate: its name, and its fields' names and descriptions.</summary>
    private static IEnumerable<string> GetCles(Modele modele)
    {
        yield return modele.Nom;
        foreach (Champ champ in modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>())
        {
            yield return champ.Nom;
            yield return champ.Description;
        }
    }

    private IEnumerable<Modele> GetModeles() => ItemProjetHelper2.GetTousLesItems(this.data.Liste).OfType<ItemModeleDataVM>().Select(m => m.ObjetBinded);

    /// <summary>Every text of the project's models to translate, each once.</summary>
    private RetourAvecErreur<IEnumerable<string>> GetTraductionsProjet()
    {
        try
        {
            return new RetourAvecErreur<IEnumerable<string>>(GetModeles().SelectMany(GetCles).Where(cle => !string.IsNullOrEmpty(cle)).Distinct(StringComparer.Ordinal).ToList());
        }
        catch (Exception exception)
        {
            return new RetourAvecErreur<IEnumerable<string>>(exception);
        }
    }

    /// <summary>Each language of the project gets the model's texts it lacks, untranslated.</summary>
    private IRetourAvecErreur ScannerModele(Modele modele)
    {
        try
        {
            List<string> cles = GetCles(modele).Where(cle => !string.IsNullOrEmpty(cle)).Distinct(StringComparer.Ordinal).ToList();
            foreach (TraductionLangue langue in this.data.ObjetBinded.InternationalisationProjet.GetLangues())
            {
                foreach (string cle in cles.Where(cle => !langue.GetTraductions().ContainsKey(cle)))
                    langue.SetTraduction(cle, string.Empty);
            }
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception exception)
        {
            return new RetourAvecErreur(exception);
        }
    }

    private IRetourAvecErreur ScannerProjet()
    {
        foreach (Modele modele in GetModeles())
        {
            IRetourAvecErreur retour = ScannerModele(modele);
            if (!retour.IsOperationReussie)
                return retour;
        }
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// One row per key, one column per language: the text edited in the window, else the project's.
    /// </summary>
    private RetourAvecErreur Exporter(string chemin)
    {
        try
        {
            List<TraductionLangue> langues = this.data.ObjetBinded.InternationalisationProjet.GetLangues();
            List<string> cles = TraductionLangues.SelectMany(t => t.Traductions).Select(t => t.Cle)
                .Concat(langues.SelectMany(l => l.GetTraductions().Keys)).Distinct(StringComparer.Ordinal).OrderBy(cle => cle, StringComparer.Ordinal).ToList();
            using XLWorkbook classeur = new();
            IXLWorksheet feuille = classeur.Worksheets.Add(Traduction.rs_Traduction);
            feuille.Cell(1, 1).Value = Traduction.rs_Traduction;
            for (int colonne = 0; colonne < TraductionLangues.Count; colonne++)
            {
                TraductionLangueVM langueVM = TraductionLangues[colonne];
                TraductionLangue langue = langues.FirstOrDefault(l => l.Langue == langueVM.NomLangue);
                feuille.Cell(1, colonne + 2).Value = langueVM.NomLangue;
                for (int ligne = 0; ligne < cles.Count; ligne++)
                {
                    string valeur = langueVM.Traductions.GetByNomOrDefault(cles[ligne], t => t.Cle)?.Valeur;
                    feuille.Cell(ligne + 2, colonne + 2).Value = string.IsNullOrEmpty(valeur) ? langue?.GetTraduction(cles[ligne], string.Empty) ?? string.Empty : valeur;
                }
            }
            for (int ligne = 0; ligne < cles.Count; ligne++)
                feuille.Cell(ligne + 2, 1).Value = cles[ligne];
            classeur.SaveAs(chemin);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception exception)
        {
            return new RetourAvecErreur(exception);
        }
    }

    /// <summary>A workbook written by Exporter: each language column read back with its keys' texts.</summary>
    private RetourAvecErreur<List<TraductionLangue>> importer(string chemin)
    {
        try
        {
            using FileStream flux = new(chemin, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using XLWorkbook classeur = new(flux);
            IXLWorksheet feuille = classeur.Worksheets.First();
            int derniereLigne = feuille.LastRowUsed()?.RowNumber() ?? 1;
            int derniereColonne = feuille.LastColumnUsed()?.ColumnNumber() ?? 1;
            List<TraductionLangue> langues = [];
            for (int colonne = 2; colonne <= derniereColonne; colonne++)
            {
                string nomLangue = feuille.Cell(1, colonne).GetString();
                if (string.IsNullOrWhiteSpace(nomLangue))
                    continue;
                TraductionLangue langue = new(string.Empty, nomLangue);
                for (int ligne = 2; ligne <= derniereLigne; ligne++)
                {
                    string cle = feuille.Cell(ligne, 1).GetString();
                    if (!string.IsNullOrEmpty(cle))
                        langue.SetTraduction(cle, feuille.Cell(ligne, colonne).GetString());
                }
                langues.Add(langue);
            }
            return new RetourAvecErreur<List<TraductionLangue>>(langues);
        }
        catch (Exception exception)
        {
            return new RetourAvecErreur<List<TraductionLangue>>(exception);
        }
    }
}
