using MyKernel.BI.BI.Classe;

namespace MyBuilder.BI.BI.Classe
{
    public partial class ChampCalculed
    {
        /// <summary>
        /// Traduit le champ dans la langue donnée d'après le dictionnaire du projet (used by the report's
        /// loading: the field's own translation first, then the project's, else its name).
        /// </summary>
        public void SetTraduction(string idLangue, InternationalisationProjet dicoProjet)
        {
            SetTraduction(idLangue, GetTraduction(idLangue, dicoProjet, Nom));
        }
    }
}
