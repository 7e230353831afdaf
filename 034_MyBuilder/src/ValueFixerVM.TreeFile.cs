using System;
using System.IO;
using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

internal sealed partial class ValueFixerVM
{
    /// <summary>
    /// The tree is read again from the data: under each node, the values of the next field, with or without the
    /// report's filter.
    /// </summary>
    private void Actualiser()
    {
        Racine.ClearValeurs();
        var niveau = new[] { Racine }.ToList();
        foreach (ChampReport champ in champs)
        {
            var valeurs = ValeursChampReport.Lire(report, champ, IsPrendreEnCompteFiltrePourActualiser, preferenceBuilder.MaxAllowedMemory);
            niveau = niveau.SelectMany(noeud => valeurs.Select(valeur =>
            {
                var enfant = new CommonArbreDC<string>(noeud, valeur, selectionSource);
                noeud.Valeurs.Add(enfant);
                return enfant;
            })).ToList();
        }
    }

    private static string Filtre => $"{Traduction.rs_FichierFixerValeur} | txt";

    /// <summary>
    /// The tree saved by Enregistrer replaces the one shown.
    /// </summary>
    private void Ouvrir()
    {
        if (Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, "txt", Filtre, true, out string fichier) != EnumDialogResult.Ok)
        {
            return;
        }
        try
        {
            var groupe = new GroupePersistantDico(nameof(TriFixerHierarchique));
            groupe.AjouterFromIList(File.ReadAllLines(fichier).Where(ligne => ligne.Length > 0).ToList(), nameof(TriFixerHierarchique.Enfants));
            var tri = new TriFixerHierarchique(parent.IsLigne);
            tri.Charger(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Defaut);
            Racine.ClearValeurs();
            AjouterNoeuds(Racine, tri.Enfants);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }

    /// <summary>
    /// The tree is written to a file, one node a line with its depth.
    /// </summary>
    private void Enregistrer()
    {
        if (Prompt.ShowSaveFileDialog(Traduction.rs_ChoixFichier, string.Empty, "txt", Filtre, false, out string fichier) != EnumDialogResult.Ok)
        {
            return;
        }
        try
        {
            var tri = new TriFixerHierarchique(parent.IsLigne);
            tri.Enfants.AddRange(Racine.Valeurs.Select(noeud => CreerNoeud(tri, noeud)));
            File.WriteAllLines(fichier, tri.MiseAPlat().OfType<NoeudFixer>().Select(noeud => noeud.Commentaire()));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            Prompt.ShowException(ex);
        }
    }
}
