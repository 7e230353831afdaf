using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using EnumZone = MyKernel.BI.BI.MyEnum.EnumZone;

internal sealed partial class FilterSettingsUndoRedo
{
    /// <summary>
    /// The filter's zone settings as they stand (old) and as the zone editor chose them (new): for each condition, the
    /// chosen zone's name, and for a list or prompt made in the editor its title, default value, number of values,
    /// "all", "empty" and refresh options; the zone's type is the kind of list it was chosen in.
    /// </summary>
    internal FilterSettingsUndoRedo(FiltreVM filtreVM, ReportZoneFilter zones, List<(EnumZone TypeZone, NommableValeurZoneVM Zone)> zonesAjoutees)
    {
        _filtreVM = filtreVM;
        var filtre = (FiltreReport)filtreVM.ObjetBinded;
        _isModifierFolder = true;

        _oldZone1 = filtre.Zone1;
        _oldIsNouvelleCondition1Execution = filtre.IsNouvelleCondition1Execution;
        _oldTitreNouvelleCondition1Execution = filtre.TitreNouvelleCondition1Execution;
        _oldValeur1ParDefaut = filtre.Valeur1ParDefaut;
        _oldValeursSelectionnableNouvelleInvite1 = filtre.ValeursSelectionnableNouvelleInvite1;
        _oldIsAfficherValeurTout1 = filtre.IsAfficherValeurTout1;
        _oldIsAfficherValeurVide1 = filtre.IsAfficherValeurVide1;
        _oldIsRafraichirAutoInvite1 = filtre.IsRafraichirAutoInvite1;
        _oldIsModifierTypeZone1 = true;
        _oldZoneFolderFiltreBase1 = filtre.TypeZone1;

        _oldZone2 = filtre.Zone2;
        _oldIsNouvelleCondition2Execution = filtre.IsNouvelleCondition2Execution;
        _oldTitreNouvelleCondition2Execution = filtre.TitreNouvelleCondition2Execution;
        _oldValeur2ParDefaut = filtre.Valeur2ParDefaut;
        _oldValeursSelectionnableNouvelleInvite2 = filtre.ValeursSelectionnableNouvelleInvite2;
        _oldIsAfficherValeurTout2 = filtre.IsAfficherValeurTout2;
        _oldIsAfficherValeurVide2 = filtre.IsAfficherValeurVide2;
        _oldIsRafraichirAutoInvite2 = filtre.IsRafraichirAutoInvite2;
        _oldIsModifierTypeZone2 = true;
        _oldZoneFolderFiltreBase2 = filtre.TypeZone2;

        // Without a chosen zone a condition keeps its settings.
        var zone1 = zones.SelecteurZone1.SelectedItem;
        var type1 = zones.IsDeroulantesSelected ? EnumZone.Deroulante : zones.IsInvitesSelected ? EnumZone.Invite : EnumZone.Zone;
        _newZone1 = zone1 == null ? _oldZone1 : zone1.ZoneExcel;
        _isNouvelleCondition1Execution = zone1 == null ? _oldIsNouvelleCondition1Execution : zone1.IsNouvelleZone || zonesAjoutees.Exists(z => z.Zone == zone1);
        _titreNouvelleCondition1Execution = zone1 == null ? _oldTitreNouvelleCondition1Execution : zone1.Titre;
        _valeur1ParDefaut = zone1 == null ? _oldValeur1ParDefaut : zone1.ValeurParDefaut;
        _valeursSelectionnableNouvelleInvite1 = zone1 == null ? _oldValeursSelectionnableNouvelleInvite1 : zone1.NbValeursSelectionnable;
        _isAfficherValeurTout1 = zone1 == null ? _oldIsAfficherValeurTout1 : zone1.IsAfficherValeurTout;
        _isAfficherValeurVide1 = zone1 == null ? _oldIsAfficherValeurVide1 : zone1.IsAfficherValeurVide;
        _isRafraichirAutoInvite1 = zone1 == null ? _oldIsRafraichirAutoInvite1 : zone1.IsRafraichirAutoInvite;
        _isModifierTypeZone1 = zone1 != null;
        _newZoneFolderFiltreBase1 = zone1 == null ? _oldZoneFolderFiltreBase1 : type1;

        var zone2 = zones.SelecteurZone2.SelectedItem;
        var type2 = zones.IsDeroulantes2Selected ? EnumZone.Deroulante : zones.IsInvites2Selected ? EnumZone.Invite : EnumZone.Zone;
        _newZone2 = zone2 == null ? _oldZone2 : zone2.ZoneExcel;
        _isNouvelleCondition2Execution = zone2 == null ? _oldIsNouvelleCondition2Execution : zone2.IsNouvelleZone || zonesAjoutees.Exists(z => z.Zone == zone2);
        _titreNouvelleCondition2Execution = zone2 == null ? _oldTitreNouvelleCondition2Execution : zone2.Titre;
        _valeur2ParDefaut = zone2 == null ? _oldValeur2ParDefaut : zone2.ValeurParDefaut;
        _valeursSelectionnableNouvelleInvite2 = zone2 == null ? _oldValeursSelectionnableNouvelleInvite2 : zone2.NbValeursSelectionnable;
        _isAfficherValeurTout2 = zone2 == null ? _oldIsAfficherValeurTout2 : zone2.IsAfficherValeurTout;
        _isAfficherValeurVide2 = zone2 == null ? _oldIsAfficherValeurVide2 : zone2.IsAfficherValeurVide;
        _isRafraichirAutoInvite2 = zone2 == null ? _oldIsRafraichirAutoInvite2 : zone2.IsRafraichirAutoInvite;
        _isModifierTypeZone2 = zone2 != null;
        _newZoneFolderFiltreBase2 = zone2 == null ? _oldZoneFolderFiltreBase2 : type2;
    }
}
