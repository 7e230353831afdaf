using System.Runtime.Serialization;

namespace MyIdentity.BI.MyEditeur.MyEnum
{
    /// <summary>
    /// Enumeration des différentes gammes
    /// </summary>
    [DataContract(Name = "ProductRange", Namespace = "TelbeZa.DataContract")]
    public enum EnumGamme
    {
        /// <summary>
        /// Gamme longue
        /// </summary>
        [EnumMember(Value = "Long")]
        Long,
        /// <summary>
        /// Gamme courte
        /// </summary>
        [EnumMember(Value = "Short")]
        Court,
        /// <summary>
        /// Pas de gamme
        /// </summary>
        [EnumMember(Value = "None")]
        Aucun,
        // kernel-k-bi: named by MyKernel.BI (063), appended
        Editeur,
        Standard,
        // named by 057's Authentification for the product name it shows
        Affiche,
        // named by the Administrator's running-job tasks (028) for the token they cancel with
        IndependantOuServeur,
        NomEditeur,
        ServeurProjet,
        // named by 066's RSSManagerVM for the product name it sends with a feed link
        Reseau,
        Professionnel,
        ULTIMATE,
        Entreprise,
        // named by 077's ProjetPageDC for the Center server's name in its embed settings notice
        Avance
    }
}
