using System.Diagnostics;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI
{
    public static partial class FreemiumHelper
    {
        /// <summary>
        /// Warns that the free edition does not import sources and offers to open the shop, as for the features that the
        /// other form names.
        /// </summary>
        public static void PrevenirFreemium()
        {
            EnumDialogResult res = Prompt.ShowMessage(string.Format(Traduction.rs_MessageFreemium, Traduction.rs_Importer), EnumCustomDialogIcons.Exclamation, EnumBoutonsDialog.OkCancel, okText: Traduction.rs_AcheterVersionComplete);
            if (res == EnumDialogResult.Ok)
                Process.Start(new ProcessStartInfo(BuilderSettings.URL_VERS_SITE_BOUTIQUE) { UseShellExecute = true });
        }
    }
}
