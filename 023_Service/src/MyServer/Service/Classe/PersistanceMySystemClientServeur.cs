using MyAdministrator.BI.Persistance;
using VelmeRex.BI.Persistance.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Persistance.Classe;

namespace MyServer.Service.Classe
{
    public sealed class PersistanceMySystemClientServeur
      : PersistanceMySystemClientAdministrator, IPersistanceMySystemDashboard
    {
        /// <summary>
        /// Private, so instances are only created through InstancierServeur.
        /// </summary>
        private PersistanceMySystemClientServeur
          (MyKernel.BI.Service.Persistance.Interface.IServicePersistanceMySystemCallBack callBack, 
          MyKernel.BI.BI.Classe.ConfigurationMySystemBase configuration, 
          MyKernel.BI.Classe.Jeton jeton, bool isInitialiser)
          : base(callBack, configuration, jeton, isInitialiser)
        {
        }

        public static PersistanceMySystemClientServeur InstancierServeur
          (MyKernel.BI.Service.Persistance.Interface.IServicePersistanceMySystemCallBack callBack, 
          MyKernel.BI.BI.Classe.ConfigurationMySystemBase configuration, 
          MyKernel.BI.Classe.Jeton jeton, bool isInitialiser)
        {
            return new PersistanceMySystemClientServeur(callBack, configuration, jeton, isInitialiser);
        }

        /// <summary>
        /// Reachable only through the dashboard interface; it returns the service member as
        /// declared on PersistanceMySystemClientLecture.
        /// </summary>
        MyKernel.BI.Service.Persistance.Interface.IPersistanceMySystemSimple IPersistanceMySystemDashboard.ServicePersistanceMySystem
        {
            get
            {
                return this._ServicePersistanceMySystem;
            }
        }
    }
}
