namespace MyData.RUI.VueModele
{
    public partial class ItemModeleDataVM
    {
        /// <summary>
        /// The model as it is edited: its editor, built when none is open.
        /// </summary>
        internal ConstructionModeleVM GetModeleEnEditionVM() => GetOrCreateConstructionModele(false);
    }
}
