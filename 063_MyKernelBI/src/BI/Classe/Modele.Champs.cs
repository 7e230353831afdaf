using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Helper;

namespace MyKernel.BI.BI.Classe
{
    public partial class Modele
    {
        /// <summary>
        /// Les champs du modèle : ses champs de destination (sans les dossiers de champs), ceux qui portent les
        /// index et les clés (appelé par 041 ProjetData, DictionnaireChampHelper).
        /// </summary>
        public IEnumerable<Champ> Champs => ChampDestinations.EnumererArbreChamp().OfType<Champ>();
    }
}
