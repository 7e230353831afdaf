using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Helper
{
    /// <summary>
    /// The source filling that GetSourceBase and GetSourcesEnfants (ReportHelper.GroupesEnfants.cs) use.
    /// </summary>
    public static partial class ReportHelper
    {
        /// <summary>
        /// La source donnée, remplie depuis le groupe ; ses erreurs de chargement sont rendues avec elle.
        /// </summary>
        private static RetourAvecErreur<SourceBase> RemplirSourceBase(SourceBase pSource, GroupePersistantDico pGroupe)
        {
            return pSource.Charger(pGroupe, EnumEnregistrerArgs.Defaut, false).ToRetour(pSource);
        }
    }
}
