/*
 * Builds the ancestor path of a diffusion as a lazy sequence of names by recursing up the Parent
 * chain. For a diffusion inside group B, which is itself inside root A, it yields A then B. The
 * diffusion's own name is never included, and a diffusion without a parent yields an empty
 * sequence.
 */
using System.Collections.Generic;

using MyKernel.BI.BI.Service;
using MyFile.Data.Helper;
using MyMessenger.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyMessenger.BI.BI.Abstract;
using MyMessenger.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;

using MyFile.Data.Classe;
using MyException.FW.Classe;
using MyException.FW.Extension;
using MyKernel.BI.Moteur.Extension;
using MyKernel.BI.BI.MyEnum.Common;
using MyMessenger.BI.BI.Service;
using MyMessenger.BI.BI.Classe.MigrationGray;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Codec;
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.BI.Helper.Shareable;
using MyFile.Data.Interface;
using MyPersistance.FW.Attribut;
using MyKernel.BI.BI.Classe.GraphCycleDetector;
using MyKernel.BI.Codec.Attribut;
using MyKernel.BI.Codec.Helper;
using MyPersistance.FW.Persistance.Helper;

namespace MyMessenger.BI.BI.Classe
{
    [ClasseAutomatized(InitialiserAuCharger = false)]
    public abstract partial class DiffusionBase : IMyComposite<DiffusionBase, DiffusionGroupe, List<DiffusionBase>>, IProgrammable, IEnregistrable, IIdentifiable, INom, ICopyable, ICollaboratif, IInfoExtension, IEnregistrerHeritage, IChargerHeritable, INomComplet
    {
        /// <summary>
        /// Nothing is cached. Each enumeration walks the Parent chain again, so a renamed or moved
        /// ancestor shows up the next time the sequence is read.
        /// </summary>
        public IEnumerable<string> NomComplet
        {
            get
            {
                // The recursion stops only at a diffusion whose Parent is null, so every chain
                // must end at such a root.
                if (Parent != null)
                {
                    // The parent's own ancestor names come first, root first, so the path reads
                    // from the top down.
                    foreach (var item in Parent.NomComplet)
                    {
                        yield return item;
                    }
                    // The immediate parent's name comes after all of its ancestors, so it is
                    // always the last element.
                    yield return Parent.Nom;
                }                
            }
        }
    }
}
