namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// interface regroupant les caractéristiques d'un champ standard et d'un champ de complément modèle 
    /// </summary>
    public interface IChampBaseComplementVM : GalroVik.RUI.VueModele.Interface.ISelectable, GalroVik.RUI.VueModele.Interface.IOuvrable, MyKernel.BI.BI.Interface.INomModifiable, MyKernel.BI.BI.Interface.INom, GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable, GalroVik.RUI.Composant.Interface.IElementBringIntoView, GalroVik.RUI.Composant.Interface.IElementRecherchable, GalroVik.RUI.VueModele.Interface.IRecherchable
    {
        /// <summary>
        /// Retourne le nom du champ en cours de renommage. 
        /// Cas du renommage d'un champ cacluté dans le modèle que l'on met sur un champ de complément de modèle puis on le renomme. 
        /// Champ standard ou complément de modèle.<br/>
        /// Lors d'un changement de nom il ne faut pas prendre en compte ce nom lorsqu'on teste les conflits.
        /// </summary>
        string NomEnCoursRenommage { get; }
    }
}
