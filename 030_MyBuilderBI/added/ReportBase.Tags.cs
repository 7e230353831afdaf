using MyKernel.BI.BI.Classe;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Clés (et clés Gray, TAG_ID_) sous lesquelles ReportHelper relit la source d'un report enregistré (the
    /// server, project, folder, model identifier and model name are the keys under which
    /// ReportExecutableBase.PreEnregistrer writes them; the other keys are their own names, as the project's other keys).
    /// </summary>
    public abstract partial class ReportBase
    {
        public const string TAG_PROVIDER_REPORT = "TAG_PROVIDER_REPORT";
        public const string TAG_ID_PROVIDER_REPORT = "TAG_ID_PROVIDER_REPORT";
        public const string TAG_NOM_DOSSIER = ConstantePersistance.CLE_LIST_DOSSIER_PARENT;
        public const string TAG_ID_NOM_DOSSIER = "TAG_ID_NOM_DOSSIER";
        public const string TAG_NOM_IDENTIFIANT_MODELE = ConstantePersistance.CLE_IDENTIFIANT_MODELE;
        public const string TAG_ID_NOM_IDENTIFIANT_MODELE = "TAG_ID_NOM_IDENTIFIANT_MODELE";
        public const string TAG_NOM_MODELE = ConstantePersistance.CLE_NOM_ORIGNAL_MODELE;
        public const string TAG_NOM_NOM_MODELE_QUICK = ConstantePersistance.CLE_DOSSIER_PUBLIED;
        public const string TAG_ID_NOM_MODELE_QUICK = "TAG_ID_NOM_MODELE_QUICK";
        public const string TAG_NOM_SERVEUR = ConstantePersistance.CLE_DOSSIER_PUBLIED_BASE;
    }
}
