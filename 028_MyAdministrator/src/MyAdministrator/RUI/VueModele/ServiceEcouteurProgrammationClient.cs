/*
 * Owns one gRPC programmation client built from a server configuration and a callback, and
 * forwards queries and cancellation commands to it. The client is created and initialised in the
 * constructor, so every other method relies on _ServiceEcouteur already being set. Cancellations
 * return tasks for the caller to await, while the detail and in-progress queries are synchronous.
 * Dispose and FermerService both close the client.
 */
using System;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ServiceEcouteurProgrammationClient : IDisposable
    {
        /// <summary>
        /// Declared as the interface, although only ProgrammationGrpcClient is assigned to it here.
        /// </summary>
        private IServiceProgrammation _ServiceEcouteur;

        internal ServiceEcouteurProgrammationClient(IServiceProgrammationCallBack callBack,
            ConfigurationServeur configurationServeur)
        {
            Initialiser(callBack, configurationServeur);
        }

        private void Initialiser(IServiceProgrammationCallBack callBack, ConfigurationServeur configurationServeur)
        {
            _ServiceEcouteur = new ProgrammationGrpcClient(configurationServeur, callBack);
            // Runs during construction, so any exception thrown by the client's initialisation
            // propagates out of the constructor.
            _ServiceEcouteur.Initialiser(true);
        }

        internal void FermerService()
        {
            // The type test is needed because Fermer exists on the concrete client, not on
            // IServiceProgrammation; when the field is null the test fails and nothing happens.
            if (_ServiceEcouteur is ProgrammationGrpcClient es)
            {
                es.Fermer();
            }
        }

        internal RetourAvecErreur<OperationsEnCours> GetOperationsEnCours()
        {
            return _ServiceEcouteur.IsOperationsEnCours();
        }

        public void Dispose()
        {
            FermerService();
        }

        #region Commande

        internal Task<RetourAvecErreur> AnnulerProgrammation(string idProgrammation, Jeton jeton)
        {
            // The service's task is returned without awaiting, so any failure surfaces where the
            // caller awaits it.
            return _ServiceEcouteur.AnnulerProgrammation(idProgrammation, jeton);
        }

        internal Task<RetourAvecErreur> AnnulerETL(int idETL, Jeton jeton)
        {
            return _ServiceEcouteur.AnnulerETL(idETL, jeton);
        }

        internal Task<RetourAvecErreur> AnnulerDiffusion(int idExpedition, string produit)
        {
            return _ServiceEcouteur.AnnulerDiffusion(idExpedition, produit);
        }

        internal Task<RetourAvecErreur> AnnulerReport(Jeton jeton, Jeton jeton1)
        {
            return _ServiceEcouteur.AnnulerReport(jeton, jeton1);
        }

        public RetourAvecErreur<OperationsEnCours> DetailProgrammation(string idProgrammation)
        {
            return _ServiceEcouteur.DetailProgrammation(idProgrammation);
        }

        public RetourAvecErreur<OperationsEnCours> DetailETL(int idETL)
        {
            return _ServiceEcouteur.DetailETL(idETL);
        }

        public RetourAvecErreur<OperationsEnCours> DetailExpedition(int idExpedition)
        {
            return _ServiceEcouteur.DetailExpedition(idExpedition);
        }

        #endregion
    }
}
