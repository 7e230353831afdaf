/*
 * Holds the process-wide current product behind a lock. It also offers name helpers that pass that
 * product to Editeur.
 */
#region using

using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
#endregion

namespace MyKernel.RUI.Commun
{
    public static partial class EditeurRUI
    {
        /// <summary>
        /// This holds the enum's default value until Produit is first set.
        /// </summary>
        private static EnumProduit _produit;

        private static readonly object _lock = new object();
        /// <summary>Gets or sets Produit.
        /// </summary>
        /// <value>
        /// The produit.
        /// </value>
        public static EnumProduit Produit
        {
            get
            {
                // Taking the lock on both get and set keeps reads and writes of the field from
                // overlapping across threads.
                lock (_lock)
                {
                    return _produit;
                }
            }
            set
            {
                lock (_lock)
                {
                    _produit = value;
                }
            }
        }

        /// <summary>
        /// Produit is read once per call. A change made between calls can give a different name.
        /// </summary>
        public static string GetNomProduit(bool isAvecNomSolution, EnumGamme libelleGamme = EnumGamme.Court)
        {
            return Editeur.GetNomProduit(Produit, isAvecNomSolution, libelleGamme);
        }

        public static string GetNomProduitPourFenetre(string edition)
        {
            return Editeur.GetNomProduitPourFenetre(Produit, edition);
        }
    }
}
