using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance.Interface;
using MyFile.Data.Helper;

namespace MyKernel.BI
{
    public static class InjecteurDependanceMyKernel
    {
        public static void Initialiser()
        {
            // The callback persistence factory is given a builder that creates a new
            // ServicePersistanceCallBackBouchon, constructed with false, each time it runs.
            FabriqueServicePersistanceMySystemCallBack.Initialiser(() => new ServicePersistanceCallBackBouchon(false));
#if DRIVES_EN_LIGNE
            FabriqueDriveHelper.Add(EnumTypeDrive.GoogleDrive, DriveHelper.GetHelperReadOnly, DriveHelper.GetHelperReadWrite);
            FabriqueDriveHelper.Add(EnumTypeDrive.OneDriveGraph, OneDriveHelperGraph.GetHelperReadOnly, OneDriveHelperGraph.GetHelperReadWrite);
            FileHelper.Initialiser(DriveHelper.PublierInfoFile);
#endif

            // Reading IsInitialized has no use for its value; the read is kept only to run that
            // class's static initialisation during startup.
            _ = AuthentificationStrategieHelper.IsInitialized;
        }
    }
}
