/*
 * Adapts a record merger to groups of records keyed by a representative record. Comparisons and
 * blank items use the key, and Construire returns a cost estimate as a long instead of building a
 * merged result.
 */
using MyCore.FW.Helper;
using MyKernel.BI.Moteur.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur
{
    public sealed class CalculateurProduitCartesien<T> : IFusionneur<IGrouping<T, T>, long> where T : class
    {
        private readonly IFusionneur<T, T> _fusionEnregistrement;
        private readonly Func<T, int> _getTaille;

        public CalculateurProduitCartesien(IFusionneur<T, T> fusionEnregistrement, Func<T, int> getTaille)
        {
            _fusionEnregistrement = fusionEnregistrement;
            _getTaille = getTaille;
        }

        public int Compare(IGrouping<T, T> current1, IGrouping<T, T> current2, int indexFusion, EnumFusionZalralin zalralin)
        {            
            return _fusionEnregistrement.Compare(current1.Key, current2.Key, indexFusion, zalralin);            
        }

        /// <summary>
        /// Estimates the cost of combining two groups as count1 × count2 × (size1 + size2).
        /// Example: groups of 3 and 4 records with sizes 5 and 2 give 3 × 4 × 7 = 84. A total size
        /// of zero or an empty group gives 0.
        /// </summary>
        public long Construire(IGrouping<T, T> element1, IGrouping<T, T> element2)
        {
            var taille1 = _getTaille(element1.Key);
            var taille2 = _getTaille(element2.Key);

            if (taille1 + taille2 == 0)
                return 0;

            long nbFichierElement1 = element1.Count();
            if (nbFichierElement1 == 0)
                return 0; // Pas de ligne potentielle, l'autre element est à l'état vierge

            long nbFichierElement2 = element2.Count();
            if (nbFichierElement2 == 0)
                return 0;

            return nbFichierElement1 * nbFichierElement2 * (taille1 +  taille2);
        }

        /// <summary>
        /// The blank group has no records, so Construire returns 0 for it.
        /// </summary>
        public IGrouping<T, T> CreerItemVierge(int indexFusion, bool isGauche)
        {
            var itemVierge = _fusionEnregistrement.CreerItemVierge(indexFusion, isGauche);
            return new MyGroupe<T, T>(itemVierge, new List<T>());
        }
    }
}
