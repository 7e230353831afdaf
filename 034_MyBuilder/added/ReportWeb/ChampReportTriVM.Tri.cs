using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

internal sealed partial class ChampReportTriVM
{
    /// <summary>
    /// The dialog opens on the field's own sort.
    /// </summary>
    private void InitialiserTri()
    {
        var typeTri = TypesTri.FirstOrDefault(o => o.Valeur == _Element.TypeTri);
        if (typeTri != null)
        {
            typeTri.IsSelected = true;
        }
        CreerTriDC();
    }

    private void TypeTriSelected(object sender, SelectionEventArgs e)
    {
        CreerTriDC();
    }

    /// <summary>
    /// The editor of the sort type chosen, started from the field's sort when it is of that type.
    /// </summary>
    private void CreerTriDC()
    {
        (TriDC as TriZoneFixerVM)?.Fermer();
        SelecteurValeur.Deselectionner(true);
        Valeurs.Clear();
        ITriBase tri = _Element.ObjetBinded.Tri;
        TriDC = SelecteurTypeTri.SelectedItem?.Valeur switch
        {
            EnumTri.Indicateur => new IndicatorSortViewModel(this, tri as TriSurIndicateur ?? new TriSurIndicateur(), _Element, _Parent),
            EnumTri.FixerValeur => new TriPersonnaliseDC(this, tri as TriFixer ?? new TriFixer()),
            EnumTri.FixerZone => new TriZoneFixerVM(this, tri as TriFixerZone ?? new TriFixerZone(), _Parent.BuilderDC.ElementsTableur),
            _ => new TriAphaNumeriqueDC(this)
        };
        OnPropertyChanged(_NomIsTriIndicateur);
        OnPropertyChanged(_NomIsTriPersonnalised);
        OnPropertyChanged(_NomIsTriFixerBase);
        OnPropertyChanged(_NomIsTriValeurs);
        OnPropertyChanged(_NomIsTriZone);
    }

    /// <summary>
    /// In a listing the sort reads another field; elsewhere it reads an indicator.
    /// </summary>
    internal bool IsTriSurChamp() => _Parent.IsListing;

    private void SupprimerValeur(ValeurTexteModifiableVM valeur)
    {
        Valeurs.Remove(valeur);
    }

    /// <summary>
    /// Renaming starts from the value's name and ends, on RenommerValeur, by taking the typed text.
    /// </summary>
    private void LancerRenommerValeur(ValeurTexteModifiableVM valeur)
    {
        valeur.NomEnCoursRenommage = valeur.Nom;
        valeur.IsInEdition = true;
    }

    private void RenommerValeur(ValeurTexteModifiableVM valeur)
    {
        if (!string.IsNullOrEmpty(valeur.NomEnCoursRenommage))
        {
            valeur.Nom = valeur.NomEnCoursRenommage;
        }
        valeur.IsInEdition = false;
    }

    private void Monter()
    {
        int index = Valeurs.IndexOf(SelecteurValeur.SelectedItem);
        if (index > 0)
        {
            Valeurs.Move(index, index - 1);
        }
    }

    private void Descendre()
    {
        int index = Valeurs.IndexOf(SelecteurValeur.SelectedItem);
        if (index >= 0 && index < Valeurs.Count - 1)
        {
            Valeurs.Move(index, index + 1);
        }
    }
}
