/*
 * Wraps a published Modele for display in a list, exposing its name, its description, its
 * multi-request flag, a description rule and an obsolete-model rule. An ItemExtensionVM is built
 * from the model's extension info. The description rule is started asynchronously in the
 * constructor. Nom is read straight from the model, so NotifyNomChanged lets a caller raise its
 * change.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;

#endregion

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Représente un modèle publié dans la liste.
    /// </summary>
    public sealed partial class ModelePubliedVM : VueModeleBase<Modele>, INom, IItemExtensionVM
    {
        #region Variables privées

        private readonly ItemExtensionVM _itemExtensionVm;
        private readonly RegleLambda _regleDescription;
        private readonly RegleModeleObsolete _regleModeleObsolete;
        /// <summary>
        /// Public so that change notification for Nom can use the same resolved name.
        /// </summary>
        public static readonly string NomName = ReflexionHelper<ModelePubliedVM>.GetNomMembreAvecAjout(_ => _.Nom);

        #endregion

        #region Constructeurs

        /// <summary>
        /// The extension view model receives a delegate rather than the name, so it reads the
        /// current Nom each time.
        /// </summary>
        internal ModelePubliedVM(Modele c) : base(c)
        {
            _regleDescription = new RegleLambda(RegleDescriptionFillied);
            RegleDescription.VerifierAsync();

            _regleModeleObsolete = new RegleModeleObsolete(ObjetBinded);

            //ItemEXtension

            _itemExtensionVm = new ItemExtensionVM(c.InfoExtension, () => Nom);
        }

        #endregion

        #region Propriétés

        public ItemExtensionVM ItemExtensionVM => _itemExtensionVm;

        public RegleLambda RegleDescription => _regleDescription;
        public RegleModeleObsolete RegleObsolete => _regleModeleObsolete;

        public bool IsMultiRequete => ObjetBinded.IsSourceMultiRequete;

        public string Nom => ObjetBinded.Nom;

        internal void NotifyNomChanged()
        {
            OnPropertyChanged(NomName);
        }

        /// <summary>
        /// Falls back to the translated no-description text when the model's description is null or
        /// empty.
        /// </summary>
        public string Description => !String.IsNullOrEmpty(ObjetBinded.Description) ? ObjetBinded.Description : MyTranslation.FW.Traduction.rs_AucuneDescription;

        #endregion

        #region Méthodes

        /// <summary>
        /// The success flag is true exactly when the model's description is null or empty. The
        /// message is Description, which in that case is the fallback text.
        /// </summary>
        private IRetourAvecErreur RegleDescriptionFillied()
        {
            return new RetourAvecErreur(String.IsNullOrEmpty(ObjetBinded.Description), Description);
        }

        #endregion


    }
}
