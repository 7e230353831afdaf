/*
 * Lists the folders above a project item in top-down order, from the outermost folder to the
 * direct parent, stopping below any ancestor of type Projet.
 */
using GalroVik.FW.Interface;
using GalroVik.FW.Message;
using GalroVik.FW.Extension;
using MyTableur.FW.Forme;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Result;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyAttribut;
using MyKernel.BI.MyEnum;
using MyKernel.BI.Result;
using MyPersistance.FW.Persistance.MyModel;
using MyPersistance.FW.Persistance.MyModel.Forme;
using System.Collections.Generic;
using System.Diagnostics;
using MyKernel.BI.Data.InfoExtension;
using MyKernel.BI.Data.Context;
using MyException.FW;
using MyKernel.BI.BI.MyEnum;
namespace MyKernel.BI.BI.Classe
{
    [DebuggerDisplay("Nom = {" + nameof(Nom) + "} - {" + nameof(IdInstance) + "}")]
    [ClasseAutomatized(Cle = "ItemProjet"
        , InitialiserAuCharger = false
        , HasPreEnregistrer = true
        , HasPreCharger = true)]
    public abstract partial class ItemProjetBase : INom, IMyComposite<ItemProjetBase,Dossier,List<ItemProjetBase>>,IIdentifiableModifiable<IdentifiantItemProjetBase>,
        IInfoExtension, INomComplet, ICopyable
    {
        #region Hierrarchie

        /// <summary>
        /// Récupérer tous les dossiers parents dans l'ordre 
        /// </summary>
        public IEnumerable<Dossier> GetParentsOrdoned()
        {
            // Recursion ends when there is no parent or the parent is a Projet, so a Projet and
            // anything above it are never yielded.
            if (Parent == null || Parent.ItemProjetType == EnumItemProjetType.Projet) yield break;

            // Yielding the parent's own ancestors before the parent gives the top-down order. For
            // Projet > A > B > item, this yields A, then B.
            foreach (var item in Parent.GetParentsOrdoned())
            {
                yield return item;
            }
            yield return Parent;
        }

        #endregion Hierrarchie
    }
}
