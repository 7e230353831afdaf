/*
 * Applies the values edited in the preferences dialog to the application's PreferenceBuilder as
 * one undoable step, and saves them. The constructor clones the builder before anything changes
 * and registers sub-actions for chart, gauge, listing format and cross-table format. InternalDo
 * then copies the dialog values onto the builder field by field, rebuilding the custom display
 * masks through a spreadsheet connection. InternalUnDo copies the clone back over the builder, and
 * after both Do and Undo the project manager saves the preferences, so the stored preferences
 * follow the current state.
 */
using System;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyPreference.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyBuilder.BI.MyPreference.Classe;
using MyException.FW.Classe;

// ReSharper disable InconsistentNaming
/// <summary>
/// UndoRedo de la modification des préférences de l'application
/// </summary>
internal sealed class PreferenceUndoRedo : UndoRedoBase
{
    #region Fields

    /// <summary>
    /// Dialog view model that InternalDo only reads; nothing in this class writes to it.
    /// </summary>
    private readonly ReportPreferencesVM m_PreferenceDc;
    /// <summary>
    /// Live preference object that InternalDo writes into and InternalUnDo overwrites from the
    /// backup; the chart and gauge sub-actions receive this same instance.
    /// </summary>
    private readonly PreferenceBuilder m_PreferenceBuilder;
    private readonly ManagerProjetBuilder m_ManagerProjetBuilder;
    /// <summary>
    /// Snapshot of the preferences as they were when the action was built; it is not written again
    /// in this class, so every Undo restores the same state.
    /// </summary>
    private readonly PreferenceBuilder m_PreferenceBuilderBackup;

    #endregion

    #region Constructeur

    public PreferenceUndoRedo(ReportPreferencesVM preferenceDc, PreferenceBuilder preferenceBuilder, ManagerProjetBuilder managerProjetBuilder)
    {
        m_PreferenceDc = preferenceDc;
        m_PreferenceBuilder = preferenceBuilder;
        m_ManagerProjetBuilder = managerProjetBuilder;

        // Cloned here, before InternalDo can change anything; Undo has no other record of the
        // earlier values because InternalDo overwrites the builder in place.
        m_PreferenceBuilderBackup = preferenceBuilder.Cloner();
        AddSousAction(new ChartPropertiesUndo(preferenceDc.ProprieteGraphique, preferenceBuilder));
        AddSousAction(new GaugePreferenceUndoRedo(preferenceDc.ProprieteJauge, preferenceBuilder));
        AddSousAction(preferenceDc.FormatListingVM.CreerUndoRedoPourModification());
        AddSousAction(preferenceDc.FormatTableauCroiseVM.CreerUndoRedoPourModification());
    }

    #endregion

    #region Méthodes redéfinies

    protected override void InternalDo()
    {
        // The mask list is emptied first and rebuilt only from the dialog's custom masks; if the
        // spreadsheet connection fails, no mask is added and the builder ends with an empty list.
        m_PreferenceBuilder.MasquesAffichage.Clear();
        // The connection is used only to translate masks and is disposed as soon as the loop ends.
        using (var retourTableur = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.NePasFiger, true, false))
        {
            var isOkTableur = retourTableur.IsOperationReussie;
            if(!isOkTableur)
            {
                // A failed connection is reported to the user but does not stop the method; all
                // the other preferences below are still applied.
                Prompt.ShowRetourAvecErreur(retourTableur, string.Empty);
            }
            foreach(var masqueAffichageVm in m_PreferenceDc.MasquesAffichage)
            {
                if(masqueAffichageVm.IsMasquePersonnalised && isOkTableur)
                {
                    // Masks are shown in the local format and stored in the international one; a
                    // mask is kept only when translation succeeds and the mask built from the
                    // translated text is still custom, otherwise it is dropped without a message.
                    var masqueTraduit = retourTableur.Retour.TraduireDeMasqueLocalAInternationnal(masqueAffichageVm.Affichage);
                    if(masqueTraduit.IsOperationReussie)
                    {
                        var masque = FabriqueMasqueAffichage.CreerMasque(masqueTraduit.Retour);
                        if(masque.IsMasquePersonnalised)
                        {
                            m_PreferenceBuilder.MasquesAffichage.Add(masque);
                        }
                    }
                }
            }
        }
        m_PreferenceBuilder.IsFormatTableauSurcharge = m_PreferenceDc.FormatTableauCroiseVM.IsSurchargerFormatTU();
        m_PreferenceBuilder.IsFormatListingSurcharge = m_PreferenceDc.FormatListingVM.IsSurchargerFormatTU();

        m_PreferenceBuilder.DispositionEntete = m_PreferenceDc.FormatTableauCroiseVM.Entete.Valeur;
        m_PreferenceBuilder.IsConfirmationSuppressionElementReport = m_PreferenceDc.IsConfirmationSuppressionElementReport;
        m_PreferenceBuilder.IsConfirmerAvertissement = m_PreferenceDc.IsConfirmationValidationProprieteIfAvertissement;

        m_PreferenceBuilder.IsInviteRecuperationReport = m_PreferenceDc.IsConfirmerRecuperationReport;
        m_PreferenceBuilder.IsDemandeEnregistrerClasseur = m_PreferenceDc.IsDemandeEnregistrerClasseur;
        m_PreferenceBuilder.IsToujoursAppliquerPreference = m_PreferenceDc.IsToujoursAppliquerPreference;
        m_PreferenceBuilder.IsProposerOuvrirExportZoom = m_PreferenceDc.IsProposerOuvrirExportZoom;
        m_PreferenceBuilder.IsRubanReduit = m_PreferenceDc.IsRubanReduit;
        m_PreferenceBuilder.ProprieteGenerale.IsHorodate = m_PreferenceDc.IsHorodate;
        m_PreferenceBuilder.ProprieteGenerale.IsSauvegarde = m_PreferenceDc.IsSauvegarde;

        m_PreferenceBuilder.IsCalculManuelZoom = m_PreferenceDc.IsCalculManuelZoom;
        m_PreferenceBuilder.ProprieteGenerale.IsAutoFit = m_PreferenceDc.IsAutoFit;
        m_PreferenceBuilder.ProprieteGenerale.DistanceLargeurRupture = m_PreferenceDc.DistanceLargeurRupture;
        m_PreferenceBuilder.ProprieteGenerale.DistanceHauteurRupture = m_PreferenceDc.DistanceHauteurRupture;

        // Three-state choice mapped to a nullable bool: Aucune gives null, Oui true, Non false;
        // any other value throws ArgumentOutOfRangeException after the earlier assignments have
        // already been made.
        switch(m_PreferenceDc.SelecteurChoixIsConfirmationVoirValeurFiltre.SelectedItem.Valeur)
        {
            case EnumChoixPreference.Aucune:
                m_PreferenceBuilder.IsConfirmationVoirValeurFiltre = null;
                break;
            case EnumChoixPreference.Oui:
                m_PreferenceBuilder.IsConfirmationVoirValeurFiltre = true;
                break;
            case EnumChoixPreference.Non:
                m_PreferenceBuilder.IsConfirmationVoirValeurFiltre = false;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // The two flags are tested in turn, so if both were true Ligne would win because it is
        // assigned last; if neither is true the builder keeps its previous alignment.
        if(m_PreferenceDc.IsAlignementIndicateursColonne)
        {
            m_PreferenceBuilder.ProprieteGenerale.AlignementIndicateur = EnumAlignementIndicateur.Colonne;
        }
        if(m_PreferenceDc.IsAlignementIndicateursLigne)
        {
            m_PreferenceBuilder.ProprieteGenerale.AlignementIndicateur = EnumAlignementIndicateur.Ligne;
        }

        m_PreferenceBuilder.ProprieteTableauCroise.IsAfficheLibelleLigne = m_PreferenceDc.IsAfficheLibelleLigne;
        m_PreferenceBuilder.ProprieteTableauCroise.IsAfficheLibelleColonne = m_PreferenceDc.IsAfficheLibelleColonne;
        m_PreferenceBuilder.ProprieteTableauCroise.IsAfficheLibelleIndicateur = m_PreferenceDc.IsAfficheLibelleIndicateur;
        m_PreferenceBuilder.ProprieteTableauCroise.IsFusion = m_PreferenceDc.IsFusion;
        m_PreferenceBuilder.ProprieteTableauCroise.IsPositionIndicateurAmont = m_PreferenceDc.IsPositionIndicateurAmont;
        m_PreferenceBuilder.ProprieteGenerale.HauteurSegment = m_PreferenceDc.HauteurSegment;
        m_PreferenceBuilder.ProprieteGenerale.LargeurSegment = m_PreferenceDc.LargeurSegment;
        m_PreferenceBuilder.ProprieteGenerale.PositionSegment = m_PreferenceDc.PositionSegment.Valeur;
        m_PreferenceBuilder.ProprieteGenerale.PositionTcd = m_PreferenceDc.PositionTcd.Valeur;

        m_PreferenceBuilder.IsAjouterTotauxListing = m_PreferenceDc.IsAjouterTotauxListing;
        // Each total position below follows the same pattern: the second flag wins when both are
        // set, and the position is left unchanged when neither is.
        if(m_PreferenceDc.IsAlignementTotalListingEnHaut)
        {
            m_PreferenceBuilder.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Tete;
        }
        if(m_PreferenceDc.IsAlignementTotalListingEnBas)
        {
            m_PreferenceBuilder.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Pied;
        }

        m_PreferenceBuilder.IsAjouterTotauxEnLigne = m_PreferenceDc.IsAjouterTotauxEnLigne;
        if(m_PreferenceDc.IsAlignementTotalLigneEnHaut)
        {
            m_PreferenceBuilder.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Tete;
        }
        if(m_PreferenceDc.IsAlignementTotalLigneEnBas)
        {
            m_PreferenceBuilder.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Pied;
        }

        m_PreferenceBuilder.IsAjouterTotauxEnColonne = m_PreferenceDc.IsAjouterTotauxEnColonne;
        if(m_PreferenceDc.IsAlignementTotalColonneAGauche)
        {
            m_PreferenceBuilder.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Gauche;
        }
        if(m_PreferenceDc.IsAlignementTotalColonneADroite)
        {
            m_PreferenceBuilder.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Droite;
        }
        m_PreferenceBuilder.ProprieteListing.IsAfficheLibelleListing = m_PreferenceDc.IsAfficheLibelleListing;
        m_PreferenceBuilder.ProprieteListing.IsDistinct = m_PreferenceDc.IsDistinct;

        m_PreferenceBuilder.LanguePourFormule = m_PreferenceDc.LanguePourFormule;
        m_PreferenceBuilder.MaxAllowedMemory = m_PreferenceDc.MaxAllowedMemory;
        m_PreferenceBuilder.IsAfficherPopupObsolescence = m_PreferenceDc.IsAfficherPopupObsolescence;

    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // Saving happens after the base post-step, once the builder holds the new values.
        m_ManagerProjetBuilder.EnregistrerPreference();
    }

    protected override void InternalUnDo()
    {
        // Restores the pre-action clone with default copy arguments; the sub-actions are not
        // handled in this method.
        m_PreferenceBuilder.Copy(m_PreferenceBuilderBackup, CopyArgs.Defaut);
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        // Saving again keeps the stored preferences in step with the restored values.
        m_ManagerProjetBuilder.EnregistrerPreference();
    }

    /// <summary>
    /// The action reports itself as useful even when the dialog changed nothing.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    #endregion

    public override string GetLibelle()=> Traduction.rs_Preferences;
}
