using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyCore.FW.Helper;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// The lookup table's edits from its grid: a column removed, the empty row that Enter adds after the last row, and
/// rows pasted from the clipboard (one row a line, the key then the values, separated by tabs).
/// </summary>
public sealed partial class TableCorrespondanceVM
{
    public static readonly string SupprimerColonneCommandName = ReflexionHelper<TableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.SupprimerColonneCommand);
    private ICommand _SupprimerColonneCommand;

    public ICommand SupprimerColonneCommand => _SupprimerColonneCommand ??= new DelegateCommand<ValeurTexteModifiableVM>(SupprimerColonne);

    private void SupprimerColonne(ValeurTexteModifiableVM colonne)
    {
        int index = NomColonnes.IndexOf(colonne);
        if (index < 0)
            return;
        NomColonnes.RemoveAt(index);
        foreach (var ligne in Lignes)
            ligne.Valeurs.RemoveAt(index);
        ObjetBinded.NomColonnesList.RemoveAt(index);
        if (index < ObjetBinded.ValeursParDefaut.Count)
            ObjetBinded.ValeursParDefaut.RemoveAt(index);
        if (ObjetBinded.IsCharged)
            foreach (var clef in ObjetBinded.Valeurs.Keys.ToList())
                ObjetBinded.Valeurs[clef] = ObjetBinded.Valeurs[clef].Where((_, i) => i != index).ToArray();
        IsModified = true;
        OnPropertyChanged(NomColonnesName);
    }

    /// <summary>Position of the default-value row, the one whose key can't be edited.</summary>
    public int GetIndexLigneDefaut()
    {
        return Lignes.IndexOf(Lignes.FirstOrDefault(ligne => !ligne.IsCleEditable));
    }

    /// <summary>Adds an empty row, unless a row with an empty key is already there.</summary>
    public bool InsererValeurVide()
    {
        if (Lignes.Any(ligne => ligne.IsCleEditable && string.IsNullOrEmpty(ligne.Clef.Nom)))
            return false;
        Lignes.Add(new LigneTableCorrespondanceVM(this, string.Empty, true, NomColonnes.Select(_ => string.Empty), null));
        RegleTableDeCorrespondance.Verifier();
        IsModified = true;
        return true;
    }

    /// <summary>A pasted key that the table holds takes the pasted values; another key adds a row.</summary>
    public void CollerPressePapier()
    {
        if (!Clipboard.ContainsText())
            return;
        foreach (string texteLigne in Clipboard.GetText().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0))
        {
            string[] cellules = texteLigne.Split('\t');
            var valeurs = NomColonnes.Select((_, i) => i + 1 < cellules.Length ? cellules[i + 1] : string.Empty).ToList();
            var ligne = Lignes.FirstOrDefault(l => l.IsCleEditable && l.Clef.Nom == cellules[0]);
            if (ligne == null)
                Lignes.Add(new LigneTableCorrespondanceVM(this, cellules[0], true, valeurs, null));
            else
                for (int i = 0; i < valeurs.Count; i++)
                    ligne.Valeurs[i].Nom = valeurs[i];
        }
        RegleTableDeCorrespondance.Verifier();
        IsModified = true;
    }
}
