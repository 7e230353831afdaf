internal static partial class ComparerCache
{
    private sealed partial class ComparerHolder
    {
        /// <summary>
        /// Clé commune : l'identifiant d'un élément identifiable, sinon son nom.
        /// </summary>
        internal string GetCleIdentifiantOuNom(object element) => element is GalroVik.FW.Interface.IIdentifiable identifiable
            ? identifiable.Identifiant
            : (element as MyKernel.BI.BI.Interface.INom)?.Nom;

        internal string GetCleNom(MyKernel.BI.BI.Interface.INom element) => element.Nom;
    }
}
