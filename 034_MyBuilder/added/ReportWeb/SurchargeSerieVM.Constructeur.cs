using System.Collections;
using System.Linq;
using System.Windows.Data;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.Vue.Helper;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class SurchargeSerieVM
    {
        /// <summary>
        /// A series (or point) override of the chart, selected in its chart settings' list: its
        /// values are read from the override, its chart types are those the settings offer.
        /// </summary>
        internal SurchargeSerieVM(SurchargeSerie surcharge, ProprieteGraphiqueDC proprieteGraphique) : base(proprieteGraphique.GetSelecteurUnique())
        {
            _propertieGraphic = proprieteGraphique;
            _nom = surcharge.Nom;
            _nomPoint = surcharge.NomPoint;
            _isCouleurAutomatique = surcharge.IsCouleurAutomatique;
            _couleur = surcharge.Couleur?.ToMediaColor();
            _isAxeSecondaire = surcharge.IsAxeSecondaire;
            var selecteurCouleur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            selecteurCouleur.SelectionChanged += ValidateCouleurControlHandler;
            _couleurControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(selecteurCouleur));
            var types = (IList)proprieteGraphique.CategoriesTypeGraphes.SourceCollection;
            _categoriesTypeGraphiquesControl = new ListCollectionView(types);
            _typeGraphiqueSelected = types.OfType<ItemListeVM<EnumTypeGraphique>>().FirstOrDefault(t => t.Item == surcharge.Type);
        }
    }
}
