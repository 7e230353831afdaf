using System.Collections.Generic;
using System.Linq;
using MyETL.Engine.Processus;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;

namespace IxbeRix.RUI.VueModele
{
    public sealed partial class ExecutionETLDC
    {
        /// <summary>
        /// True once a run is started and until it ends (running, paused or queued).
        /// </summary>
        public bool IsLanced => EtatTraitement != EnumEtatTraitement.PasLanced;

        /// <summary>
        /// Every node of the model trees, each parent before its children.
        /// </summary>
        private static IEnumerable<ArbreModeleVM> EnumererArbreModelesVM(IEnumerable<ArbreModeleVM> arbres) =>
            arbres.SelectMany(arbre => new[] { arbre }.Concat(EnumererArbreModelesVM(arbre.Modeles)));

        /// <summary>
        /// A checked node checks in cascade the models it needs, as the engine selects them, and the tree shows the result.
        /// </summary>
        internal void SelectionnerModeleParEffetCascadeAvecModeleAPartitionnerOuPker(ArbreModeleVM arbre)
        {
            SelectionModeleETL.CocherArbreModele(new List<MyETL.Engine.Moteur.ArbreModele> { arbre.ObjetBinded },
                new List<MyETL.Engine.Moteur.ArbreModele>(), (IProjet<IModeleETL>)_projet, false);
            foreach (var noeud in EnumererArbreModelesVM(ArbreModeles))
                noeud.RaffraichirEstCoche();
        }
    }
}
