using MyException.FW.Classe;
using MyException.FW.Interface;
using MyTranslation.FW;

namespace App.Views
{
    internal sealed partial class DatabaseSettingsVM
    {
        /// <summary>
        /// A ConnectCloud database needs one of its data sources chosen.
        /// </summary>
        private IRetourAvecErreur RegleSelectionDataSourceConnectCloudValide_RegleValide()
            => string.IsNullOrEmpty(this.SelectedSourceDonneesConnectCloud)
                ? new RetourAvecErreur(Traduction.rs_VeuillezSelectionnerUneSourceDeDonnees)
                : RetourAvecErreur.OperationReussie;
    }
}
