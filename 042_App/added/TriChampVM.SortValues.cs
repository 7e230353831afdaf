using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur;
using MyKernel.RUI.VueModele;

/// <summary>
/// The sort dialog of a model's field: the editor of the chosen sort kind, the field's distinct values read from
/// its model, and the custom order of those values.
/// </summary>
internal sealed partial class TriChampVM
{
    private void SelecteurTypeTri_SelectionChanged(object sender, SelectionEventArgs e) => AppliquerTypeTri();

    /// <summary>
    /// The editor of the sort kind chosen; a custom sort starts from the field's own custom values.
    /// </summary>
    private void AppliquerTypeTri()
    {
        SelecteurValeur.Deselectionner(true);
        Valeurs.Clear();
        Champ champ = _ChampDestinationVM.ObjetBinded;
        TriDC = SelecteurTypeTri.SelectedItem?.Valeur == EnumTri.FixerValeur
            ? new TriPersonnaliseDC(this, champ.TriPourBuilder as TriFixer ?? new TriFixer())
            : new TriAphaNumeriqueDC(this);
        if (TriDC is TriPersonnaliseDC && champ.TriPourBuilder is TriFixer triFixer)
            foreach (string valeur in triFixer.ValeursTriPersonnalise)
                Valeurs.Add(new ValeurTexteModifiableVM(valeur, SelecteurValeur));
        OnPropertyChanged(_NomPorprieteIsTriPersonnalised);
        OnPropertyChanged(_NomPorprieteIsTriFixerBase);
        OnPropertyChanged(_NomPorprieteIsTriValeurs);
    }

    /// <summary>
    /// The field's distinct values, read from its model's database.
    /// </summary>
    private RetourAvecErreur<List<RetourAvecListErreur<Enregistrement>>> ContinuerTri()
    {
        Champ champ = _ChampDestinationVM.ObjetBinded;
        Modele modele = _ChampDestinationVM.ConstructionModeleDataVM.ObjetBinded;
        BaseDeDonnee baseDeDonnee = modele.GetConnexionBaseDeDonneeParent()?.BaseDeDonnees.FirstOrDefault();
        RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retour = GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp(modele, baseDeDonnee, champ, null, true, false, false, null, _ProjetDataDC.GetSourceProjetClient().Configuration, EnumTypeExecution.Normal);
        return retour.IsOperationReussie
            ? new RetourAvecErreur<List<RetourAvecListErreur<Enregistrement>>>(retour.Retour.ToList())
            : RetourAvecErreurHelper.ToRetour<List<RetourAvecListErreur<Enregistrement>>>(retour);
    }

    private void Supprimer(ValeurTexteModifiableVM valeur) => Valeurs.Remove(valeur);

    /// <summary>Renaming starts from the value's name and ends, on Renommer, by taking the typed text.</summary>
    private void LancerRenommer(ValeurTexteModifiableVM valeur)
    {
        valeur.NomEnCoursRenommage = valeur.Nom;
        valeur.IsInEdition = true;
    }

    private void Renommer(ValeurTexteModifiableVM valeur)
    {
        if (!string.IsNullOrEmpty(valeur.NomEnCoursRenommage))
            valeur.Nom = valeur.NomEnCoursRenommage;
        valeur.IsInEdition = false;
    }

    private bool CanMonter() => !IsLoading && Valeurs.IndexOf(SelecteurValeur.SelectedItem) > 0;

    private void Monter()
    {
        int index = Valeurs.IndexOf(SelecteurValeur.SelectedItem);
        Valeurs.Move(index, index - 1);
    }

    private bool CanDescendre()
    {
        int index = Valeurs.IndexOf(SelecteurValeur.SelectedItem);
        return !IsLoading && index >= 0 && index < Valeurs.Count - 1;
    }

    private void Descendre()
    {
        int index = Valeurs.IndexOf(SelecteurValeur.SelectedItem);
        Valeurs.Move(index, index + 1);
    }
}
