using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
    [ClasseAutomatized]
    internal sealed class PodiumCenter : Podium, ICopyable, IEnregistrable
    {
        #region Constructeur

        /// <summary>
        /// Constructeur appelé lors du chargement
        /// </summary>
        private PodiumCenter()
        { }

        internal PodiumCenter(ChampReport champ)
            : base(champ)
        { }

        #endregion

        #region Méthodes surchargées

        /// <summary>
        /// Créer le format propre au podium
        /// </summary>
        /// <returns>Le format du podium</returns>
        protected override IFormatPodium CreerFormat()
        {
            // Gives the podium the format type specific to this dashboard in place of the base
            // one.
            return new FormatPodiumCenter();
        }

        /// <summary>
        /// Permet de créer une instance d'un élément copiable
        /// </summary>
        /// <returns>Une instance créé d'un élément copiable</returns>
        public override ICopyable CreerInstance()
        {
            // Private parameterless constructor, used for loading and for creating copy targets.
            return new PodiumCenter();
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Adds nothing to the base copy; the format is handled by Podium.
            base.Copy(elementACopier, copyArgs);
        }

        #endregion
    }
}
