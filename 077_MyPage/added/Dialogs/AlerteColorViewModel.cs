using GalroVik.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;

namespace Dialogs
{
    /// <summary>
    /// An alert of a dashboard report's field: the Builder's alert with its text and background colours
    /// chosen in the dashboard theme's alert swatches; the alert step (AlertPropertiesUndoAction) writes them back.
    /// </summary>
    internal sealed class AlerteColorViewModel : AlerteVM
    {
        internal AlerteColorViewModel(AlerteCenter alerte, ISelecteur selecteur, ElementsTableur elementsTableur, bool isCreation, IThemeDashboard theme)
            : base(alerte, selecteur, elementsTableur, isCreation)
        {
            // The swatches edit copies, so a cancelled window leaves the alert's colours as they were.
            NuancierTexte = new NuancierVM(MyKernel.BI.BI.Helper.Cloneur.Cloner(alerte.CouleurTexte), new NuancierAlerte(theme, NuancierAlerte.EnumTypeNuancierAlerte.Texte));
            NuancierFond = new NuancierVM(MyKernel.BI.BI.Helper.Cloneur.Cloner(alerte.CouleurFond), new NuancierAlerte(theme, NuancierAlerte.EnumTypeNuancierAlerte.Fond));
        }

        public NuancierVM NuancierTexte { get; }

        public NuancierVM NuancierFond { get; }
    }
}
