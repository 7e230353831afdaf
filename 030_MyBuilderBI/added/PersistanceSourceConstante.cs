using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Helper;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Names of a saved report's group (used by the loader of saved reports in the Builder): the key of the
    /// report group and of each sub-report ("Report0", "Report1", ...), as ModificationParLotHelper reads them.
    /// </summary>
    public static class PersistanceConstante
    {
        public const string CHAMP_GROUP_REPORT = "Report";
    }

    /// <summary>
    /// Names of a saved report's source properties, the ones that ModificationParLotHelper writes. The files hold one
    /// name for each; the older-layout names that the loader also reads are the same.
    /// </summary>
    public static class PersistanceSourceConstante
    {
        public const string CHAMP_GROUP_REPORT_MULTI = PersistanceConstante.CHAMP_GROUP_REPORT;
        public const string CHAMP_PROPERTY_SOURCENAME = "Source";
        public const string CHAMP_GROUP_REPORT_SOURCE = CHAMP_PROPERTY_SOURCENAME;
        public const string CHAMP_ANCIEN_PROPERTY_SOURCENAME = CHAMP_PROPERTY_SOURCENAME;
        public const string CHAMP_PROPERTY_SRCE_DISTANTE_URL = GroupePersistantHelper.NOM_SERVEUR_SOURCE;
        public const string CHAMP_PROPERTY_CHEMIN = "Dossier";
        public const string CHAMP_GROUP_REPORT_CHEMIN = CHAMP_PROPERTY_CHEMIN;
        public const string CHAMP_PROPERTY_MODELE_NAME = PersistanceReportHelper.NOM_PROPRIETE_NOM_MODELE;
    }
}
