using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.Vue;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;

internal sealed partial class ValueFixerVM
{
    private CommonArbreDC<string> Racine => Arbre[0];

    private CommonArbreDC<string> Selection => selectionSource.SelectedItem;

    /// <summary>
    /// The tree is read back from the values already fixed, one level a field.
    /// </summary>
    private void InitialiserDepuisEnfant()
    {
        Racine.ClearValeurs();
        AjouterNoeuds(Racine, parent.Enfants);
    }

    private void AjouterNoeuds(CommonArbreDC<string> noeudVM, IEnumerable<NoeudFixer> noeuds)
    {
        foreach (NoeudFixer noeud in noeuds)
        {
            var enfant = new CommonArbreDC<string>(noeudVM, noeud.Nom, selectionSource);
            noeudVM.Valeurs.Add(enfant);
            AjouterNoeuds(enfant, noeud.Enfants);
        }
    }

    /// <summary>
    /// OK writes the tree into the fixed sort, in its order, and closes the dialog.
    /// </summary>
    private void AppliquerParent()
    {
        parent.Enfants.Clear();
        parent.AfficherOccurenceSansValeur = AfficherLesOccurencesSansValeur;
        foreach (var noeudVM in Racine.Valeurs)
        {
            parent.Enfants.Add(CreerNoeud(parent, noeudVM));
        }
        WindowManager.CloseWindow(this, true, true);
    }

    private static NoeudFixer CreerNoeud(MyBuilder.BI.BI.Interface.INoeudFixer parentNoeud, CommonArbreDC<string> noeudVM)
    {
        var noeud = new NoeudFixer(parentNoeud, noeudVM.Valeur);
        noeud.Enfants.AddRange(noeudVM.Valeurs.Select(enfant => CreerNoeud(noeud, enfant)));
        return noeud;
    }

    private void AnnulerPArent()
    {
        WindowManager.CloseWindow(this, false, true);
    }

    /// <summary>
    /// A value goes under the selected node, down to the last field's level.
    /// </summary>
    private bool CanAjout() => Selection != null && Selection.GetDepth() < champs.Count;

    private void Ajout()
    {
        var nouveau = new CommonArbreDC<string>(Selection, Selection.Valeurs.Select(v => v.Valeur).NouveauNom(Traduction.rs_NouvelElement, false, true), selectionSource);
        Selection.Valeurs.Add(nouveau);
        Selection.IsOuvert = true;
    }

    /// <summary>
    /// The root names the axis: it can be neither removed nor renamed.
    /// </summary>
    private bool CanSuppression(CommonArbreDC<string> noeud) => noeud?.GetParent() != null;

    private void Supprimer(CommonArbreDC<string> noeud)
    {
        noeud.GetParent().Valeurs.Remove(noeud);
    }

    private void Renommer(CommonArbreDC<string> noeud)
    {
        noeud.NomEnCoursRenommage = noeud.Valeur;
        noeud.IsInEdition = true;
    }

    private bool CanMonter() => Selection?.GetParent() != null && Selection.GetParent().Valeurs.IndexOf(Selection) > 0;

    private bool CanDescendre() => Selection?.GetParent() != null && Selection.GetParent().Valeurs.IndexOf(Selection) < Selection.GetParent().Valeurs.Count - 1;

    private void Monter()
    {
        var valeurs = Selection.GetParent().Valeurs;
        int index = valeurs.IndexOf(Selection);
        valeurs.Move(index, index - 1);
    }

    private void Descendre()
    {
        var valeurs = Selection.GetParent().Valeurs;
        int index = valeurs.IndexOf(Selection);
        valeurs.Move(index, index + 1);
    }

    /// <summary>
    /// Sorting orders the node's values by name.
    /// </summary>
    private bool CanEdition(CommonArbreDC<string> noeud) => noeud != null && noeud.Valeurs.Count > 1;

    private void Croissant(CommonArbreDC<string> noeud) => Trier(noeud, noeud.Valeurs.OrderBy(v => v.Valeur).ToList());

    private void Decroissant(CommonArbreDC<string> noeud) => Trier(noeud, noeud.Valeurs.OrderByDescending(v => v.Valeur).ToList());

    private static void Trier(CommonArbreDC<string> noeud, List<CommonArbreDC<string>> ordre)
    {
        for (int i = 0; i < ordre.Count; i++)
        {
            noeud.Valeurs.Move(noeud.Valeurs.IndexOf(ordre[i]), i);
        }
    }
}
