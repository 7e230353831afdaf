/*
 * Contract for a searchable, checkable extension tree item. It exposes the item kind, a public
 * flag, an optional model type and ETL loading kind, and flags for extension membership and
 * visibility in the summary.
 */
using MyAdministrator.RUI.VueModele.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections.Generic;

namespace MyAdministrator.RUI.VueModele
{
    public interface IExtensionItemBaseVM : IElementArborscentRecherchable, IICheckable
    {
        #region Properties

        EnumTypeItemExtensionVM TypeItem { get; }

        bool IsItemPublic { get; }

        /// <summary>
        /// Both values are nullable, so an item can leave them unset.
        /// </summary>
        EnumTypeModele? ModeleType { get; }
        EnumChargementETL? ModeleTypeChargement { get; }

        /// <summary>
        /// Child items use the same contract, which lets callers walk the tree recursively.
        /// </summary>
        IEnumerable<IExtensionItemBaseVM> Enfants { get; }

        bool IsInExtension { get; }

        bool IsVisibleDansLeResume { get; }
        #endregion
    }
}
