using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.FW.Helper;
using MyCore.FW.Helper;
using MyTranslation.FW.MyEnum;
using GalroVik.FW.Classe;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

internal sealed partial class ReportPreferencesVM
{
    /// <summary>
    /// The tab's settings go back to the Builder's defaults (those of new preferences).
    /// </summary>
    private void AppliquerPreferenceParDefaut(EnumOnglet onglet) => AppliquerPreferenceParDefaut(new PreferenceBuilder(), onglet);

    /// <summary>
    /// Shows the given preferences, all of them without a tab, else those of the tab; the undo step of the screen
    /// writes them back the same way.
    /// </summary>
    private void AppliquerPreferenceParDefaut(PreferenceBuilder preference, EnumOnglet? onglet)
    {
        bool IsOnglet(params EnumOnglet[] onglets) => onglet == null || onglets.Contains(onglet.Value);
        PositionsSegment ??= new(EnumHelper.GetValeurs<EnumPositionSegment>().ToList(), position => position.GetLibelle(), null);
        PositionsTcd ??= new(EnumPositionTcdHelper.PositionsTcdPreference.ToList(), position => position.GetLibelle(false), null);
        Langues ??= new ObservableCollection<EnumLanguePourFormule>(EnumHelper.GetValeurs<EnumLanguePourFormule>());
        if (IsOnglet(EnumOnglet.General))
        {
            IsConfirmationSuppressionElementReport = preference.IsConfirmationSuppressionElementReport;
            IsConfirmationValidationProprieteIfAvertissement = preference.IsConfirmerAvertissement;
            IsConfirmerRecuperationReport = preference.IsInviteRecuperationReport;
            IsDemandeEnregistrerClasseur = preference.IsDemandeEnregistrerClasseur;
            IsToujoursAppliquerPreference = preference.IsToujoursAppliquerPreference;
            IsProposerOuvrirExportZoom = preference.IsProposerOuvrirExportZoom;
            IsRubanReduit = preference.IsRubanReduit;
            IsHorodate = preference.ProprieteGenerale.IsHorodate;
            IsSauvegarde = preference.ProprieteGenerale.IsSauvegarde;
            IsCalculManuelZoom = preference.IsCalculManuelZoom;
            IsAfficherPopupObsolescence = preference.IsAfficherPopupObsolescence;
            LanguePourFormule = preference.LanguePourFormule;
            var choix = preference.IsConfirmationVoirValeurFiltre switch { null => EnumChoixPreference.Aucune, true => EnumChoixPreference.Oui, false => EnumChoixPreference.Non };
            var item = ListeChoixIsConfirmationVoirValeurFiltre.FirstOrDefault(c => c.Valeur == choix);
            if (item != null)
            {
                item.IsSelected = true;
            }
        }
        if (IsOnglet(EnumOnglet.MiseEnPage))
        {
            IsAutoFit = preference.ProprieteGenerale.IsAutoFit;
            DistanceLargeurRupture = preference.ProprieteGenerale.DistanceLargeurRupture;
            DistanceHauteurRupture = preference.ProprieteGenerale.DistanceHauteurRupture;
            IsAlignementIndicateursColonne = preference.ProprieteGenerale.AlignementIndicateur == EnumAlignementIndicateur.Colonne;
            IsAlignementIndicateursLigne = preference.ProprieteGenerale.AlignementIndicateur == EnumAlignementIndicateur.Ligne;
            IsAfficheLibelleLigne = preference.ProprieteTableauCroise.IsAfficheLibelleLigne;
            IsAfficheLibelleColonne = preference.ProprieteTableauCroise.IsAfficheLibelleColonne;
            IsAfficheLibelleIndicateur = preference.ProprieteTableauCroise.IsAfficheLibelleIndicateur;
            IsFusion = preference.ProprieteTableauCroise.IsFusion;
            IsPositionIndicateurAmont = preference.ProprieteTableauCroise.IsPositionIndicateurAmont;
            HauteurSegment = preference.ProprieteGenerale.HauteurSegment;
            LargeurSegment = preference.ProprieteGenerale.LargeurSegment;
            PositionSegment = PositionsSegment.FirstOrDefault(p => p.Valeur == preference.ProprieteGenerale.PositionSegment);
            PositionTcd = PositionsTcd.FirstOrDefault(p => p.Valeur == preference.ProprieteGenerale.PositionTcd);
            IsAfficheLibelleListing = preference.ProprieteListing.IsAfficheLibelleListing;
            IsDistinct = preference.ProprieteListing.IsDistinct;
        }
        if (IsOnglet(EnumOnglet.TotauxListing))
        {
            IsAjouterTotauxListing = preference.IsAjouterTotauxListing;
            IsAlignementTotalListingEnHaut = preference.ProprieteListing.ProprieteTotalListing.PositionTotal == EnumPositionElement.Tete;
            IsAlignementTotalListingEnBas = preference.ProprieteListing.ProprieteTotalListing.PositionTotal == EnumPositionElement.Pied;
        }
        if (IsOnglet(EnumOnglet.TotauxLigne))
        {
            IsAjouterTotauxEnLigne = preference.IsAjouterTotauxEnLigne;
            IsAlignementTotalLigneEnHaut = preference.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal == EnumPositionElement.Tete;
            IsAlignementTotalLigneEnBas = preference.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal == EnumPositionElement.Pied;
        }
        if (IsOnglet(EnumOnglet.TotauxColonne))
        {
            IsAjouterTotauxEnColonne = preference.IsAjouterTotauxEnColonne;
            IsAlignementTotalColonneAGauche = preference.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal == EnumPositionElement.Gauche;
            IsAlignementTotalColonneADroite = preference.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal == EnumPositionElement.Droite;
        }
        if (IsOnglet(EnumOnglet.MasqueAffichage))
        {
            _MasquesAffichage.Clear();
            foreach (var masque in preference.MasquesAffichage)
            {
                _MasquesAffichage.Add(new MasqueAffichageVM(masque));
            }
        }
        if (IsOnglet(EnumOnglet.Avanced))
        {
            MaxAllowedMemory = preference.MaxAllowedMemory;
        }
        if (IsOnglet(EnumOnglet.Graphique))
        {
            ProprieteGraphique = new ProprieteGraphiqueDC(preference.ProprieteGraphique, new Format(), _ReportVM, true);
        }
        if (IsOnglet(EnumOnglet.Jauge))
        {
            ProprieteJauge = new ProprieteJaugeDC(preference.ProprieteJauge, new Format(), _ReportVM, true);
        }
    }

    /// <summary>
    /// A display mask typed by the user joins the list and is chosen.
    /// </summary>
    private void AjouterMasqueConfirmation()
    {
        if (Prompt.ShowInputDialog(Traduction.rs_MasqueAffichage, Traduction.rs_NouveauMasque, string.Empty, out string masque) && !string.IsNullOrWhiteSpace(masque))
        {
            var masqueVM = new MasqueAffichageVM(FabriqueMasqueAffichage.CreerMasque(masque));
            _MasquesAffichage.Add(masqueVM);
            masqueVM.IsSelected = true;
        }
    }
}
