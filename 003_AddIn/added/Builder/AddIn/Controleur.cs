namespace Builder.AddIn
{
    using System.Collections.Generic;
    using Builder.AddIn.Classe;
    using Builder.AddIn.MacroMessage;
    using MyTranslation.FW.Classe;
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// What the ribbon's buttons do: each starts a product through the macro messages with the
    /// argument that names the action, or acts on Excel directly.
    /// </summary>
    internal sealed class Controleur
    {
        private readonly MacroMessages _macroMessages;

        internal Controleur(MacroMessages macroMessages)
        {
            _macroMessages = macroMessages;
        }

        internal ManagerLangue GetParametres() => _macroMessages.GetLanguageManager();

        internal void LancerProduit(EnumProduitAddIn produit) => _macroMessages.SendToProduct(produit);

        internal void ActualiserDonnees(List<string> listeCheminFichier) => _macroMessages.SendMessageList(listeCheminFichier);

        internal void Supprimer() => _macroMessages.Launch(Constante.PARAMETRE_SUPPRIMER);

        internal void ZoomerSurDonnee() => _macroMessages.Launch(Constante.PARAMETRE_ZOOM);

        internal void Croiser() => _macroMessages.Launch(Constante.PARAMETRE_CROISER);

        internal void Consolider() => _macroMessages.Launch(Constante.PARAMETRE_CONSOLIDER);

        internal void ChangerModeSource() => _macroMessages.Launch(Constante.PARAMETRE_SOURCE_EXCEL);

        internal void AnnulerOuRetablir(bool isAnnuler) => _macroMessages.Launch(isAnnuler ? Constante.PARAMETRE_ANNULER : Constante.PARAMETRE_RETABLIR);

        internal void ModifierPageFiltre() => _macroMessages.Launch(Constante.PARAMETRE_MODIFIER_PAR_LOT);

        internal void InsererGraphique() => _macroMessages.Launch(Constante.PARAMETRE_GRAPHIQUE);

        internal void AfficherDialogueGraphique() => _macroMessages.Launch(Constante.PARAMETRE_DIALOGUE_GRAPHIQUE);

        internal void IntervertirLignesColonnes() => _macroMessages.Launch(Constante.PARAMETRE_INTERVERTIR);

        /// <summary>Changes the type of the active chart; with no active chart, nothing changes.</summary>
        internal void InsererGraphiqueDepuisButton(Excel.XlChartType type) => _macroMessages.SetActiveChartType(type);

        internal void ExporterGraphiquePourPowerpoint() => _macroMessages.Launch(Constante.PARAMETRE_COPIER_POWERPOINT);

        internal void ExporterGraphiquePourWord() => _macroMessages.Launch(Constante.PARAMETRE_COPIER_WORD);

        internal void NouvelleDiffusionMessenger() => _macroMessages.SendMessengerCommandA();

        internal void ModifierDiffusionMessenger() => _macroMessages.SendMessengerCommandB();

        internal void DeconnexionMessenger() => _macroMessages.Launch(Constante.PARAMETRE_DECONNEXION);

        internal void ShowPreferenceClick() => _macroMessages.Launch(Constante.PARAMETRE_PREFERENCES);

        internal void ShowAProposClick() => _macroMessages.Launch(Constante.PARAMETRE_APROPOS);
    }
}
