using System;
using System.Collections.ObjectModel;
using App.Views;
using GalroVik.RUI.Vue;
using MyKernel.RUI.VueModele;
using EnumZone = MyKernel.BI.BI.MyEnum.EnumZone;

internal sealed partial class ReportZoneFilter : IDisposable
{
    private void AjouterListDeroulante1() => AjouterListeOuInvite(ListeDeroulantes1, EnumZone.Deroulante, SelecteurZone1, _HeaderListesName, () => IsDeroulantesSelected = true);

    private void AjouterListDeroulante2() => AjouterListeOuInvite(ListeDeroulantes2, EnumZone.Deroulante, SelecteurZone2, _HeaderListesName, () => IsDeroulantes2Selected = true);

    private void AjouterInvite1() => AjouterListeOuInvite(Invites1, EnumZone.Invite, SelecteurZone1, _HeaderInvitesName, () => IsInvitesSelected = true);

    private void AjouterInvite2() => AjouterListeOuInvite(Invites2, EnumZone.Invite, SelecteurZone2, _HeaderInvitesName, () => IsInvites2Selected = true);

    /// <summary>
    /// A list or a prompt offers the filtered field's values, so a field must be chosen first.
    /// </summary>
    private bool CanExecuteAjouterNouvelleListeOuInvite() => Parent.SelectedChamp != null;

    /// <summary>
    /// A new list or prompt is described in its window; once validated it joins the condition's list, is chosen and
    /// kept for undo.
    /// </summary>
    private void AjouterListeOuInvite(ObservableCollection<NommableValeurZoneVM> liste, EnumZone type, SelecteurUnique<NommableValeurZoneVM> selecteur, string nomEntete, Action choisirType)
    {
        bool isInvite = type == EnumZone.Invite;
        var zone = new NommableValeurZoneVM(isInvite ? MyTranslation.FW.Traduction.rs_NouvelleInvite : MyTranslation.FW.Traduction.rs_NouvelleListe, string.Empty, string.Empty, 0, false, false, false, selecteur);
        if (!Editer(zone, isInvite))
        {
            return;
        }
        liste.Add(zone);
        _historiqueZones.Add((type, zone));
        zone.IsSelected = true;
        choisirType();
        OnPropertyChanged(nomEntete);
    }

    private void Editer(NommableValeurZoneVM zone) => Editer(zone, Invites1.Contains(zone) || Invites2.Contains(zone));

    private bool Editer(NommableValeurZoneVM zone, bool isInvite)
    {
        var proprietes = new ValeurZoneProprietes(zone, _ElementsTableur, isInvite, _getNomsZones);
        return WindowManager.ShowWindow(new ReportWindow(proprietes), proprietes);
    }

    /// <summary>
    /// A list or prompt made in the editor leaves the condition's lists.
    /// </summary>
    private void Supprimer(NommableValeurZoneVM zone)
    {
        zone.IsSelected = false;
        foreach (var liste in new[] { ListeDeroulantes1, ListeDeroulantes2, Invites1, Invites2 })
        {
            liste.Remove(zone);
        }
        _historiqueZones.RemoveAll(z => z.Zone == zone);
        OnPropertyChanged(_HeaderListesName);
        OnPropertyChanged(_HeaderInvitesName);
    }

    /// <summary>
    /// The editor closes: the workbook's changes are no longer followed.
    /// </summary>
    public void Dispose()
    {
        if (_ElementsTableur != null)
        {
            _ElementsTableur.ElementsChanged -= ElementsTableurOnElementsChanged;
            _ElementsTableur.EtatChargementChanged -= ElementsTableurOnEtatChargementChanged;
        }
    }
}
