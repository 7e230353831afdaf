/*
 * Links project persistance to a typed system configuration and, for clients, fetches the user
 * licences of an account. The generic base keeps the configuration given at construction and
 * returns it both typed and as the base type. The client class hands that configuration to a
 * licence session opened for each call.
 */
using System.Collections.Generic;
using MyKernel.BI.BI;
using MyKernel.BI.Classe;

namespace MyKernel.BI.BI.Classe
{
    public abstract class PersistanceProjetBase<T> : PersistanceProjetBase
        where T : ConfigurationMySystemBase
    {
        /// <summary>
        /// Set once in the constructor; Configuration and GetConfiguration both return this
        /// instance.
        /// </summary>
        readonly T mySystemConfiguration;
        protected PersistanceProjetBase(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, T configurationMySystem, string nomProjet, InfoCompte infoCompte)
         : base(produit, nomProjet, infoCompte)
        {
            mySystemConfiguration = configurationMySystem;
        }

        public T Configuration
        {
            get { return mySystemConfiguration; }
        }

        public override ConfigurationMySystemBase GetConfiguration()
        {
            return Configuration;
        }

        public void Invalidate()
        {
            // Invalidates the held system persistance only when one is set, then drops the
            // reference.
            PersistanceMySystem?.Invalidate();
            PersistanceMySystem = null;
        }
    }

    public sealed class PersistanceProjetClient : PersistanceProjetBase<ConfigurationServeur>
    {
        internal PersistanceProjetClient(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, ConfigurationServeur configuration, string nomProjet, InfoCompte infoCompte)
            : base(produit, configuration, nomProjet, infoCompte)
        {
        }

        public MyException.FW.Classe.RetourAvecErreur<List<MyIdentity.BI.DTO.UserLicenceDTO>> GetUsersLicenseByAccount(int idAccount)
        {

	        // Each call opens its own session, disposed when the using block exits, early return
	        // included.
	        using (SimpleLicenseSession p = new SimpleLicenseSession(Configuration))
	        {
	            MyException.FW.Classe.RetourAvecErreur<List<MyIdentity.BI.DTO.UserLicenceDTO>> r =
	                p.GetUsersLicenseByAccount(idAccount);

	            // On failure the caller gets an empty list from the helper, not the original
	            // error.
	            if (r.IsOperationReussie == false)
		            return MyException.FW.Classe.RetourAvecErreurHelper.Create(new List<MyIdentity.BI.DTO.UserLicenceDTO>());


	        return r;
	        }



        }

    }
}
