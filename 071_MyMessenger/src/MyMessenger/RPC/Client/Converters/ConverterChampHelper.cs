using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;

namespace MyMessenger.RPC.Client.Converters
{
    /// <summary>
    /// Un champ passe comme son modèle (ConverterExpeditionHelper) : enregistré dans un groupe, puis en binaire
    /// </summary>
    public static class ConverterChampHelper
    {
        public static GroupePersistantBinaireProto ToProto(this Champ champ)
        {
            var gpChamp = new GroupePersistantDico(nameof(Champ));
            champ.Enregistrer(gpChamp, EnumEnregistrerArgs.Historique);

            return gpChamp.ToGroupePersistantBinaire().ToProto();
        }

        /// <summary>
        /// Le champ revient sans modèle propriétaire : la paire (modèle, champs) les relie
        /// </summary>
        public static Champ ToObjet(this GroupePersistantBinaireProto proto)
        {
            var champ = new Champ((IChampOwner)null);
            champ.Charger(proto.ToGroupePersistantBinaire().ToGroupePersistantDico(), EnumEnregistrerArgs.Historique, false);

            return champ;
        }
    }
}
