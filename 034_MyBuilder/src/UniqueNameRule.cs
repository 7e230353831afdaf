using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Holds the description that names must be unique; verification itself does nothing.
/// </summary>
internal sealed class UniqueNameRule : RegleBase
{
    #region Constructors

    internal UniqueNameRule()
    {
        this.Description = Traduction.rs_NomDoiventEtreUniques;
    }

    #endregion Constructors

    #region Methods

    protected override void InternalVerifier()
    {
    }

    /// <summary>
    /// The report's unique-names rule tells each field whether its name is unique.
    /// </summary>
    internal void SetIsNomOk(bool isNomOk) => IsRespected = isNomOk;

    #endregion Methods
}
