using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    public partial class Champ
    {
        /// <summary>
        /// Rempli la liste des champs utilisés par ce champ (ChampConso y ajoute ses champs sources).
        /// </summary>
        internal virtual void IntRemplirChampV5(List<Champ> champsFinaux, List<Champ> champs, bool isRecursif)
        {
            InterneRemplirChampUtilise(champs, Owner, isRecursif);
        }
    }
}
