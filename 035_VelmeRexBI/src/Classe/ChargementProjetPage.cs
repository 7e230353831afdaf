using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using VelmeRex.BI.Classe;
using GalroVik.FW.Helper;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe
{
    public sealed partial class Dashboard
    {
        /// <summary>Clé de la liste des tableaux de bord d'un dossier dans l'index des tableaux de bord.</summary>
        public const string XmlKey = "DashboardIndex";
    }
}

namespace VelmeRex.BI.Persistance.Interface
{
    /// <summary>Nom du dossier racine provisoire dans lequel l'index des tableaux de bord est lu.</summary>
    internal static class Resource
    {
        public const string DashboardsDenomination = "Dashboards";
    }

    public static partial class InterfacePersistanceMySystemClientDashboardHelper
    {
        /// <summary>
        /// Charger les palettes et le thème du projet, lus ensemble par le service ; sans thème enregistré la palette choisie est remise à zéro.
        /// </summary>
        public static RetourAvecErreur ChargerThemeProjet(this IPersistanceMySystemDashboard persistance, ProjetPage projetPage)
        {
            if (!AsyncHelper.CallAndWait(() => persistance.ServicePersistanceMySystem.ChargerPalettesProjet())
                    .TryGetRetour(out (GroupePersistantBinaire? palettes, GroupePersistantBinaire? theme) r))
                return new RetourAvecErreur(false, "Erreur lors du chargement des palettes");
            if (r.palettes != null)
                projetPage.PalettesManager.Charger(r.palettes.Value.ToGroupePersistantDico(), EnumEnregistrerArgs.ChargementLocal, false);
            if (r.theme != null)
                projetPage.Theme.Charger(r.theme.Value.ToGroupePersistantDico(), EnumEnregistrerArgs.ChargementLocal, false);
            else
                projetPage.Theme.ResetPaletteSelectionned();
            projetPage.Theme.OwnerChargementFini(projetPage.PalettesManager);
            return RetourAvecErreur.OperationReussie;
        }
    }
}
