/*
 * Builds the file-based persistence service for the configuration's storage mode: the folder mode
 * gets a FilePersistenceService and the zip mode a ServicePersistanceMySystemZip, each new and
 * given the same configuration.
 */
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;


namespace MyKernel.BI.Persistance.Fabrique
{
    public static class FabriquePersistanceMySystem
    {
        public static MyKernel.BI.Service.Persistance.ServicePersistanceMySystemFichierBase Fabriquer(MyKernel.BI.BI.Classe.ConfigurationMySystemLocal configuration)
        {
            switch (configuration.StockageMySystem)
            {
                case MyKernel.BI.Persistance.MyEnum.EnumStockageMySystem.Dossier:
                    return new FilePersistenceService(configuration);
                case MyKernel.BI.Persistance.MyEnum.EnumStockageMySystem.Zip:
                    return new MyKernel.BI.Service.Persistance.ServicePersistanceMySystemZip(configuration);
            }
            // Reached for any other StockageMySystem value, including an undefined number cast to
            // the enum.
            throw new MyCore.FW.Classe.InterneException(StringResources.GetString(-2049120897));
        }
    }
}
