namespace MyData.RUI.VueModele
{
    public partial class ConstructionModeleVM
    {
        /// <summary>The model item that this editor edits, whose changes the models reading it follow.</summary>
        internal ItemModeleDataVM ModelePilote => itemModeleData;
    }

    public partial class ItemModeleDataVM
    {
        /// <summary>
        /// The models that read this one check their rules and hierarchy again, once its joins hold their final state.
        /// </summary>
        internal void RafraichirModeleDependants(bool isTout) => _ProjetDataDC.MettreAJourModelesUtilisant(this);
    }
}
