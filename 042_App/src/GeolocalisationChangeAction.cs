using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Interne GeolocalisationChangeAction.
/// </summary>
internal sealed class GeolocalisationChangeAction : ModifierProprieteChampBase<EnumGeolocalisation>
{
    #region Champs

    /// <summary>
    /// Field the action reads and writes; in the private constructor it is a fresh view model over
    /// the same bound object, not the caller's instance.
    /// </summary>
    private readonly ChampDestinationVM m_champDestinationVM;
    private readonly bool m_isPrincipal;

    #endregion Champs

    #region Constructeurs

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="GeolocalisationChangeAction"/> class.
    /// </summary>
    /// <param name="data">Donnees de l'evenement.</param>
    /// <param name="oldValue">Ancienne valeur.</param>
    /// <param name="newValue">Nouvelle valeur.</param>
    /// <param name="xaml">Xaml.</param>
    /// <param name="destination">Destination.</param>
    public GeolocalisationChangeAction(ChampDestinationVM data, EnumGeolocalisation oldValue, EnumGeolocalisation newValue, string xaml, ConstructionModeleVM destination)
        : base(data, oldValue, newValue, xaml, destination)
    {
        m_champDestinationVM = data;
        // The field counts as principal when its validation formula has origin text; an empty or
        // null origin text gives false.
        m_isPrincipal = !string.IsNullOrEmpty(data.ObjetBinded.QualiteTexteFormuleValidation.TexteOrigine);

        // Called during construction, so its effect is in place before the action is first done or
        // undone.
        GestionDW(false, true);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GeolocalisationChangeAction"/> class.
    /// </summary>
    /// <param name="champ">The champ.</param>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    /// <param name="xaml">The xaml.</param>
    /// <param name="destination">The destination.</param>
    private GeolocalisationChangeAction(IChampModeleVM champ, EnumGeolocalisation oldValue, EnumGeolocalisation newValue, string xaml, ConstructionModeleVM destination)
        : base(champ, oldValue, newValue, xaml, destination)
    {
        // Built from the bound object with the new value already applied, so Get and Set work
        // without a ChampDestinationVM from the caller.
        m_champDestinationVM = new ChampDestinationVM(champ.ObjetBinded, null, null, null, null) { Geolocalisation = _NewValue };

    }

    #endregion Constructeurs

    #region Methodes

    /// <summary>
    /// Applique les donnees.
    /// </summary>
    /// <param name="value">valeur.</param>
    /// <inheritdoc />
    protected override void SetPropriete(EnumGeolocalisation value)
    {
        m_champDestinationVM.Geolocalisation = value;
    }

    /// <summary>
    /// Recupere la valeur.
    /// </summary>
    /// <returns>valeur.</returns>
    /// <inheritdoc />
    protected override EnumGeolocalisation GetPropriete()
    {
        return m_champDestinationVM.Geolocalisation;
    }

    /// <summary>
    /// Gets the action permettant de modifier les proprietes de la geoloclisation
    /// </summary>
    /// <param name="data">Vue du champ.</param>
    /// <param name="oldValue">Ancienne valeur</param>
    /// <param name="newValue">Nouvelle valeur</param>
    /// <param name="xaml">Le xaml d'origine</param>
    /// <param name="destination">Destination.</param>
    /// <param name="isDonneePrincipale">if set to <c>true</c> [is donnee principale].</param>
    /// <returns>Action pour modifier les proprietes de la geoloclisation</returns>
    /// <inheritdoc />
    protected override ModifierProprieteChampBase<EnumGeolocalisation> GetActionModifierProprieteChampData(IChampModeleVM data, EnumGeolocalisation oldValue, EnumGeolocalisation newValue, string xaml, ConstructionModeleVM destination, bool isDonneePrincipale)
    {
        // A ChampDestinationVM is used directly; any other field view model goes through the
        // private constructor.
        if (data is ChampDestinationVM champDestination)
        {
            return new GeolocalisationChangeAction(champDestination, oldValue, newValue, xaml, destination);
        }
        else
        {
            // The new value is written to the source field before the wrapper view model is
            // created from it.
            data.Geolocalisation = newValue;
            return new GeolocalisationChangeAction(data, oldValue, newValue, xaml, destination);
        }
    }

    /// <inheritdoc />
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // Runs after the base step on both do and undo, so the uniqueness check sees the final
        // value either way.
        RemonterEnGarantieUniciteSiBesoin();
    }

    /// <inheritdoc />
    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        RemonterEnGarantieUniciteSiBesoin();
    }

    /// <summary>
    /// A principal field (one with a validation formula) is read by the models that use its model: they check their
    /// rules again, at every level.
    /// </summary>
    private void RemonterEnGarantieUniciteSiBesoin()
    {
        if (m_isPrincipal && ((MyKernel.BI.BI.Classe.ChampBase)_Champ.ObjetBinded).Owner is MyKernel.BI.BI.Classe.Modele modele && _ProjetData.GetItemModeleDataVM(modele.Identifiant) is { } item)
        {
            _ProjetData.MettreAJourModelesUtilisant(item);
        }
    }

    #endregion Methodes
}
