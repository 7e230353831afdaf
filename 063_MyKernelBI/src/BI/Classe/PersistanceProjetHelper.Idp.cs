using MyException.FW.Classe;
using MyIdentityProvider.Abstraction.Interface;

namespace MyKernel.BI.BI.Classe
{
    public static partial class PersistanceProjetHelper
    {
        /// <summary>
        /// Les informations du fournisseur d'identité sont renvoyées quand le compte en a un et qu'il est configuré.
        /// </summary>
        public static RetourAvecErreur<bool> IsRenvoyerLesInformationsDeIdp(ConfigurationServeur configuration, bool isAvecFournisseurIdentite, IConfigurationIdentityProvider configurationFournisseurIdentite)
            => new RetourAvecErreur<bool>(isAvecFournisseurIdentite && configurationFournisseurIdentite != null);
    }
}
