namespace MyKernel.BI.BI.Classe
{
    public partial class Modele
    {
        /// <summary>
        /// Champ d'identifiant donné pour les formules du modèle (called by ContainerGenerateurIdentifiantChamp):
        /// ses champs de destination puis ceux de ses tables, comme GetChampByIdentifiant ; les formules des champs du
        /// modèle nomment les champs de ses tables, que les seuls champs de destination (le défaut de IChampOwner) ne
        /// tiennent pas.
        /// </summary>
        public Champ CreerChampFromIdentifiant(string identifiant) => GetChampByIdentifiant<Champ>(identifiant);
    }
}
