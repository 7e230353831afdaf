/*
 * Turns a gray group into a new DiffusionGroupe, converting each gray child recursively and adding
 * the results to the new group's Liste.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyMessenger.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;

namespace MyMessenger.BI.BI.Classe.MigrationGray
{
    public sealed partial class DiffusionGroupeGray : DiffusionGrayBase
    {
        internal override IEnumerable<DiffusionBase> CreateDiffusionEnumerator(DiffusionGroupe parent, GestionUtilisateurs gestionUtilisateurs, Dictionary<string, string> correspondances)
        {
            // The parent argument is not used here. The new group is built with null as its second
            // argument, and its children are given the new group as their parent.
            DiffusionGroupe diffusionGroupe = new DiffusionGroupe(Nom, null);
            foreach (DiffusionGrayBase diffusion in ListeDiffusion)
            {
                diffusionGroupe.Liste.AddRange(diffusion.CreateDiffusionEnumerator(diffusionGroupe, gestionUtilisateurs, correspondances));
            }
            // Exactly one group is yielded, and only after every child has been converted. The
            // whole subtree is therefore built on the caller's first MoveNext.
            yield return diffusionGroupe;
        }
    }
}
