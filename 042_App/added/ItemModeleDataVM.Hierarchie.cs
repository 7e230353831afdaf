namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The model's place among the project's models that read it, made once per model.
    /// </summary>
    public partial class ItemModeleDataVM
    {
        private UsageInfo _Hierarchie;

        internal UsageInfo GetIndexReferences() => _Hierarchie ??= new UsageInfo(this, _ProjetDataDC);

        internal UsageInfo GetHierarchieVM() => GetIndexReferences();
    }
}
