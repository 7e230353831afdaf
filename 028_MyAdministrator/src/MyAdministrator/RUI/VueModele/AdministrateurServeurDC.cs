/*
 * Holds the view-model for one administered server and relays push callbacks from the
 * serialisation service to the connected-users list on the UI dispatcher. The constructor keeps
 * the server configuration, builds the running-jobs view-model and stores the fault handler.
 * InitializeServices must then run to subscribe the listener and create the connected-users and
 * proxy-configuration view-models, which stay null until then. Disconnect unsubscribes and
 * disposes the client and drops the users and jobs view-models, so later callbacks find
 * UserConnected null and do nothing.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.DTO;
using MyAdministrator.BI.Enumerations;
using MyAdministrator.RUI.VueModele.Convertisseurs;
using GalroVik.RUI.Services.Dialogue;
using GalroVik.RUI.Commandes;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using System;
using System.ServiceModel;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyMessenger.BI.Enumerations;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using MyIdentity.Service.Interface;
using System.Collections.Generic;
using MyIdentity.BI.DTO;
using MyKernel.BI.Classe;
using GalroVik.RUI.Vue.Dialogue.Vue;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Vue Modele d'un administrateur de VelmeRex
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class AdministrateurServeurDC : VueModeleBase, IServiceSerialisationCallBack
    {
        #region METHODES PUBLIQUES

        /// <summary>
        /// Callbacks arrive off the UI thread because the class turns off the synchronisation
        /// context, so the add is queued on the dispatcher at ContextIdle priority. The
        /// null-conditional skips it before InitializeServices or after Disconnect.
        /// </summary>
        public void CallBack_Connexion(AuthUserDTO licence, Jeton jeton)
        {
            MyAppDispatcherHelper.BeginInvoquer(
                (() =>
                {
                    UserConnected?.AddConnection(licence, jeton, _serviceSerialisation);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        public void CallBack_Deconnexion(AuthUserDTO licence, Jeton jeton)
        {
            MyAppDispatcherHelper.BeginInvoquer(
                (() =>
                {
                    // The user is found by id and the token released; an unknown user is ignored.
                    UserConnected?.RemoveConnection(licence, jeton);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        public void CallBack_ConnexionFantomeSupprimed()
        {
            // Like the other callbacks, the reload checks UserConnected for null, so a
            // notice that runs after Disconnect is skipped.
            MyAppDispatcherHelper.BeginInvoquer(new Action(ReloadUserConnected), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Runs the fault handler given to the constructor on the dispatcher, not on the calling
        /// thread.
        /// </summary>
        public void OnFaulted()
        {
            MyAppDispatcherHelper.BeginInvoquer(_faulted, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        #endregion

        #region CTOR
        internal AdministrateurServeurDC(ConfigurationServeur configurationServeur, Action faulted)
        {
            _configurationServeur = configurationServeur;
            TravauxEnCoursDC = new TravauxEnCoursDC(_configurationServeur);
            this._faulted = faulted;
        }
        #endregion

        #region METHODES INTERNES

        /// <summary>
        /// The same client is kept for later reloads and for Disconnect, and the proxy
        /// configuration is loaded at once.
        /// </summary>
        internal void InitializeServices(ServiceSerialisationClient servicePush)
        {
            _serviceSerialisation = servicePush;
            _serviceSerialisation.AbonnerEcouteur();

            UserConnected = new UtilisateursConnectedDC(_serviceSerialisation);
            ConfigurationProxySerialisation = new ConfigurationProxyVM(_serviceSerialisation);
            ConfigurationProxySerialisation.ChargerConfiguration();
        }

        internal string GetServerName()
        {
            return _configurationServeur.Serveur;
        }

        internal void Disconnect()
        {
            // Each step is null-conditional, so a call before InitializeServices passes. Any
            // exception is logged and not rethrown, and the cursor is reset in finally whatever
            // happens.
            try
            {
                _serviceSerialisation?.DesabonnerEcouteur();
                _serviceSerialisation?.Dispose();
                UserConnected = null;
                TravauxEnCoursDC?.Close();
                TravauxEnCoursDC = null;

            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex, null);
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }
        #endregion

        #region METHODES PRIVEES

        /// <summary>
        /// Rebuilds the connected-users list from the kept client when the service reports removed
        /// ghost connections.
        /// </summary>
        private void ReloadUserConnected()
        {
            UserConnected?.Reload(_serviceSerialisation);
        }
        #endregion

        #region PROPRIETEES

        public EnumAdministratorServeursItem SelectedServeursMenu
        {
            get => _selectedServeursMenu;
            set { _selectedServeursMenu = value; OnPropertyChanged(nameof(SelectedServeursMenu));}
        }
        /// <summary>
        /// The server menu starts on the running-jobs item, and the setter raises the change even
        /// when the value is the same.
        /// </summary>
        private EnumAdministratorServeursItem _selectedServeursMenu = EnumAdministratorServeursItem.TravauxEnCours;
        public UtilisateursConnectedDC UserConnected
        {
            get { return _userConnected; }
            // The private setters raise change notices so bindings follow when these view-models
            // are created or cleared.
            private set { _userConnected = value; OnPropertyChanged(nameof(UserConnected)); }
        }
        private UtilisateursConnectedDC _userConnected;
        public TravauxEnCoursDC TravauxEnCoursDC
        {
            get { return _travauxEnCoursDC; }
            private set { _travauxEnCoursDC = value; OnPropertyChanged(nameof(TravauxEnCoursDC)); }
        }
        private TravauxEnCoursDC _travauxEnCoursDC;
        public ConfigurationProxyVM ConfigurationProxySerialisation
        {
            get { return _configurationProxySerialisation; }
            private set { _configurationProxySerialisation = value; OnPropertyChanged(nameof(ConfigurationProxySerialisation)); }
        }
        private ConfigurationProxyVM _configurationProxySerialisation;

        #endregion

        #region CHAMPS PRIVES
        private readonly ConfigurationServeur _configurationServeur;

        private ServiceSerialisationClient _serviceSerialisation;
        /// <summary>
        /// Only OnFaulted uses this, and it runs it on the dispatcher.
        /// </summary>
        private Action _faulted;
        #endregion
    }
}
