using MyKernel.BI.BI.Classe;

namespace MyBuilder.BI.BI.Classe
{
    public abstract partial class ReportExecutableBase
    {
        /// <summary>
        /// Champ d'identifiant donné pour les formules du report (as ContainerGenerateurIdentifiantChamp calls it):
        /// ses champs puis ceux de sa source, son modèle, comme GetChampByIdentifiant ; les formules du report nomment les
        /// champs du modèle par leur identifiant, que les seuls champs de destination (le défaut du noyau) ne tiennent pas.
        /// </summary>
        public Champ CreerChampFromIdentifiant(string identifiant) => GetChampByIdentifiant<Champ>(identifiant);
    }
}
