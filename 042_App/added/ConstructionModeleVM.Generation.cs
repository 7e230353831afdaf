using MyTranslation.FW.MyEnum;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// A destination field made from a source field (RequeteurClientBase.GenererChampDestination) writes its formula in
    /// the language that the user's settings give to formulas.
    /// </summary>
    public partial class ConstructionModeleVM
    {
        protected EnumLangue ObtenirOptionsGeneration() => _ProjetDataDC.DataDC.ManagerConfigurationDataVM.GetLangue();
    }
}
