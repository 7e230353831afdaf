using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MyKernel.RUI.VueModele;

internal sealed partial class ReportZoneFilter
{
    private void AjouterZone1() => LancerAjoutZone(true);

    private void AjouterZone2() => LancerAjoutZone(false);

    private void ElementsTableurOnEtatChargementChanged(object sender, bool isChargementEnCours) => IsChargementZoneEnCours = isChargementEnCours;

    /// <summary>
    /// The workbook's zones changed: the two lists are read again and keep their chosen zones.
    /// </summary>
    private void ElementsTableurOnElementsChanged(object sender, ElementsTableurEventArgs e)
    {
        if (e.IsZonesChanged)
            DispatcherActualiserRafraichissementZoneAssocieInvite1((string)null, null);
    }

    /// <summary>
    /// On the window's thread, the zone lists are read again from the workbook, then the given zone of each
    /// condition (if any) is chosen.
    /// </summary>
    private void DispatcherActualiserRafraichissementZoneAssocieInvite1(string zone1, string zone2)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            RemplirListesZones();
            SelectionnerZone(Zones1, zone1);
            SelectionnerZone(Zones2, zone2);
        });
    }

    /// <summary>
    /// On the window's thread, the zone lists are read again and the named zone is chosen in the given list.
    /// </summary>
    private void DispatcherActualiserRafraichissementZoneAssocieInvite1(IEnumerable<NommableValeurZoneVM> zones, string nomZone)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            RemplirListesZones();
            SelectionnerZone(zones, nomZone);
        });
    }

    private static void SelectionnerZone(IEnumerable<NommableValeurZoneVM> zones, string nomZone)
    {
        NommableValeurZoneVM zone = string.IsNullOrEmpty(nomZone) ? null : zones.FirstOrDefault(z => z.ZoneExcel == nomZone);
        if (zone != null)
            zone.IsSelected = true;
    }
}
