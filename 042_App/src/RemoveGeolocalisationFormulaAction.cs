using App.Views;
using MyData.RUI.Script.Traduction;
using MyData.RUI.UndoRedo;
using MyData.RUI.UndoRedo.ActionCompose;
using MyData.RUI.VueModele;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Controle.Action;
using MyKernel.BI.Execution.Formule.Exceps;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Evenement lorsque la geoloclisation change a l'interieur d'un champ destination action data.
/// </summary>
internal sealed class RemoveGeolocalisationFormulaAction : UndoRedoBase
{
    #region Champs

    private readonly ChampDestinationVM m_destino;
    private readonly string m_oldFormule;

    private readonly string m_newFormule;

    private readonly EnumGeolocalisation m_newGeoloc;

    #endregion Champs

    #region Constructeurs

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="RemoveGeolocalisationFormulaAction"/> class.
    /// </summary>
    /// <param name="data">Donnees de l'evenement.</param>
    /// <param name="oldValue">Ancienne valeur.</param>
    /// <param name="newValue">Nouvelle valeur.</param>
    /// <param name="destination">Destination du modele</param>
    public RemoveGeolocalisationFormulaAction(ChampDestinationVM data, EnumGeolocalisation oldValue, EnumGeolocalisation newValue, ConstructionModeleVM destination)
    {
       m_destino = data;
       m_newGeoloc = newValue;
       //Récupère l'ancienne formule
       m_oldFormule = data.TexteFormuleAvecIdentifiant;

        // With no existing formula there is nothing to rewrite: no sub-action is added and the new
        // formula stays null.
        if (string.IsNullOrEmpty(m_oldFormule))
            return;

       //On check pour cas spécial. Valeur cas spécial si la page est ouverte
       Champ? champSelectionner = null;       
       // Only the postal-code input mode asks for an extra field; the dialog is modal and a cancel
       // leaves the field null.
       if (m_newGeoloc == EnumGeolocalisation.FichierEntreeCP)
       {
        var context = new ChampDestinationSelectionWindow(destination.ObjetBinded, Traduction.rs_ChoixCodePostal, string.Format(Traduction.rs_VeuillezChoisirChampCpCorrespondantChampX, m_destino.Nom));
        if (WindowManager.ShowWindow(context, context, isShowDialog: true))
        {
        // The selector is assumed to have a selected item whenever the dialog returns true.
        champSelectionner = (context.SelecteurChamp.SelectedItem!.ObjetBinded as Champ)!;
        }
       }

       //Retire le formatage pour la geoloc ancienne

       //Récupère la nouvelle formulle
       var formuleSansArgument = MoteurGrammaireFormule.EnleverNormalize(m_oldFormule, m_destino.Geolocalisation, m_destino.Langue);
       m_newFormule = MoteurGrammaireFormule.AjouterNormalize(formuleSansArgument, m_newGeoloc, champSelectionner, m_destino.Langue, new ContainerGenerateurIdentifiantChamp(destination.ObjetBinded));

        //Crée undo redo pour la formule et retrait qualité si nécessaire
        AddSousAction(new ChampDestinationFormuleUndo(m_destino, m_oldFormule, m_newFormule, string.Empty, destination));

        // The validation-text sub-action is added only when the field has data quality set.
        if (m_destino.IsQualiteDonnee)
        {
            //On retire la qualité.
            AddSousAction(new FormulaValidationTextAction(m_destino, m_newGeoloc, destination));
        }
    }

    #endregion Constructeurs

    #region Methodes

    /// <summary>
    /// Applique les donnees.    
    /// </summary>
    protected override void InternalDo()
    {
        // Do and undo only re-check the rules; the formula change itself is carried by the
        // sub-actions.
        RegleHelper.Verifier(m_destino.Regles);
    }

    /// <summary>
    /// Applique l'ancienne valeur du changement.
    /// </summary>
    protected override void InternalUnDo()
    {
        RegleHelper.Verifier(m_destino.Regles);
    }

    /// <summary>
    /// Indicates if the evenement is useful (will modify something).
    /// </summary>
    /// <returns>boolean.</returns>
    protected override bool InternalIsUtile()
    {
        // Ordinal comparison. Two nulls count as equal, so an action built on an empty formula is
        // not useful.
        return !string.Equals(m_newFormule, m_oldFormule);
    }

    /// <summary>
    /// Gets the titre de l'evenement.
    /// </summary>
    /// <returns>titre.</returns>
    public override string GetLibelle()
    {
        var formule = m_newGeoloc.GetEnumFormule();
        // A geolocation with no matching formula gives an empty label.
        if (!formule.HasValue)
            return string.Empty;

        return string.Format(Traduction.rs_RetirerFonctionXauChampY, FormuleBIHelper.GetNomFormule(formule.Value, m_destino.Langue), m_destino.Nom);
    }

    #endregion Methodes
}
