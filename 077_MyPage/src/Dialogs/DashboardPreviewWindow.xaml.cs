/*
 * Requests an OAuth client-credentials token from an identity endpoint, shows the request and the
 * server's reply, and loads a dashboard preview in a WebView2 using that token. The constructor
 * builds the displayed request text and then starts the token request without awaiting it. On
 * success the token is stored in m_AccessToken, and ChargerCodePreview builds the preview URL,
 * which feeds both the WebView source and the copyable iframe snippet. Displayed reply and iframe
 * texts pass through RemplaceTokenhParTokenMasque so the token appears shortened, while their copy
 * commands put the unmasked text on the clipboard. Rendering and size options either rebuild the
 * preview URL or re-raise the notifications for the iframe and margins.
 */
using IdentityModel.Client;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;

namespace Dialogs
{
    internal sealed partial class DashboardPreviewWindow : FormVM
    {
        /// <summary>
        /// Root address that MiseEnFormeUrlPreviewDashboard prefixes to the preview page path.
        /// </summary>
        private readonly string m_UrlBase;

        /// <summary>
        /// Token endpoint built once in the constructor. Both the real request and the displayed
        /// request text use it.
        /// </summary>
        private readonly string m_UrlAuthentification;

        /// <summary>
        /// Supplies the client id, secret, grant type, scope and extra parameters to both the token
        /// request and its displayed form.
        /// </summary>
        private readonly ApiCredentials m_ParametresSuperviseurOptionsRapport;

        /// <summary>
        /// Null until the token request succeeds with a non-empty access token. Masking and the
        /// rendering option setters read it.
        /// </summary>
        private string m_AccessToken;

        /// <summary>
        /// Last preview URL built by ChargerCodePreview, with the raw token embedded. While it is
        /// null or empty, the iframe snippet is null.
        /// </summary>
        private string m_UrlMasque;


        #region Constructeur - Destructeur

        /// <summary>Constructeur</summary>
        internal DashboardPreviewWindow(string pUrlBase, string pUrlAuthentification, ApiCredentials pParametreSuperviseurOptionsRapport, CoreWebView2Environment pCoreWebView2Environment)
        {
            // These assignments must come before GetRequeteAffiched, which reads
            // m_UrlAuthentification and the credentials.
            m_UrlBase = pUrlBase;
            m_UrlAuthentification = MiseEnFormeUrlAuthentification(pUrlAuthentification);
            m_ParametresSuperviseurOptionsRapport = pParametreSuperviseurOptionsRapport;

            // Kept so that EnsureCoreWebView2Async initialises the control with the environment
            // the caller supplies.
            CoreWebView2Environment = pCoreWebView2Environment;

            // JIRA : RAP-11185 Préparation requête
            Requete = GetRequeteAffiched();

            // InitializeComponent creates webView and scrollViewer. The token request and the
            // WebView setup below touch them, so it must run first.
            InitializeComponent();
            // Not awaited: the constructor returns before the token arrives, and the result is
            // applied later when this async void method continues.
            RecuperationAccessTokenAsync();
            // This is the parameterless overload, not the key handler. It starts WebView2 core
            // initialisation without waiting for it.
            WebView_PreviewKeyDown();

            // Hooks the two-argument overload, which filters keys before the browser control sees
            // them.
            webView.PreviewKeyDown += WebView_PreviewKeyDown;
        }
        
        /// <summary>
        /// Does nothing if the core already exists, so calling it more than once does not
        /// reinitialise the control.
        /// </summary>
        private async void WebView_PreviewKeyDown()
        {
            if (webView.CoreWebView2 is null)
            {
                // Executer le EnsureCoreWebView2Async sur l'UI thread.
                await webView.EnsureCoreWebView2Async(CoreWebView2Environment);
            }
        }

        /// <summary>
        /// Acts as a whitelist. With exactly Control held, only C passes through; with exactly Alt
        /// held, only F4 passes. Every other key, unmodified typing included, is marked handled.
        /// Because Modifiers is compared with ==, Ctrl+Shift+C also ends in the else branch, as do
        /// Ctrl+R and Ctrl+V.
        /// </summary>
        private void WebView_PreviewKeyDown(object pObjet, KeyEventArgs pKeyEventArgs)
        {
            // JIRA : RAP-11167
            //
            // La WebView2 fonctionne comme un navigateur : paste des images depuis le Presse-papiers
            // avec les touches Ctrl + v, Ctrl + r permet d'actualiser la page, Ctrl + - etc.
            //
            // Ici, on empêche de faire des actions comme Ctrl + r (refresh) et Ctrl + v (paste)
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && pKeyEventArgs.Key == global::System.Windows.Input.Key.C)
            {
                // Handled stays false here, so Ctrl+C still reaches the page and selected text can
                // be copied.
                return;
            } 
            else if(System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && pKeyEventArgs.Key == global::System.Windows.Input.Key.F4)
            {
                // Handled stays false when the reported key is F4 with Alt alone.
                return;
            }
            else
            {
                // Setting Handled in this preview (tunnelling) event stops the key from reaching
                // the WebView2 control.
                pKeyEventArgs.Handled = true;
            }
        }
        #endregion
        #region Interface


        /// <summary>
        /// True only after FermerApercu. The caller can use it to tell that close apart from
        /// RetourParametres, which closes without setting the flag.
        /// </summary>
        internal bool IsCloseForced()
        {
            return m_IsClosed;
        }

        private void SetIsClosed(bool pIsClosed)
        {
            m_IsClosed = pIsClosed;
        }

        /// <summary>
        /// ChargerCodePreview sets this to the preview URL before ChargerApercu reads it. The
        /// notification lets bindings show the new address.
        /// </summary>
        public string AdressePrevisualisationDashboard
        {
            get
            {
                return m_AdressePrevisualisationDashboard;
            }
            set
            {
                m_AdressePrevisualisationDashboard = value;

                OnPropertyChanged(NomPropriete_AdressePrevisualisationDashboard);
            }
        }

        #region Requête

        /// <summary>Requête</summary>
        public string Requete
        {
            get
            {
                return m_Requete;
            }
            // Assigned only in the constructor. Unlike the reply and iframe getters, this text
            // does not go through RemplaceTokenhParTokenMasque.
            private set
            {
                m_Requete = value;

                OnPropertyChanged(NomPropriete_Requete);
            }
        }

        /// <summary>
        /// Created lazily on first access and reused afterwards; the other command properties
        /// follow the same pattern.
        /// </summary>
        public ICommand CopierRequeteCommand
        {
            get
            {
                if (m_CopierRequeteCommand == null)
                    m_CopierRequeteCommand = new DelegateCommand(CopierRequete);

                return m_CopierRequeteCommand;
            }
        }

        /// <summary>
        /// The three copy flags are mutually exclusive. Each copy command sets its own flag and
        /// clears the other two, so the view can mark only the item copied last.
        /// </summary>
        private void CopierRequete()
        {
            ClipboardHelper.SetText(Requete);

            IsRequeteCopied = true;
            IsRetourRequeteCopied = false;

            IsIframeCopied = false;
        }

        public bool IsRequeteCopied
        {
            get
            {
                return m_IsRequeteCopied;
            }
            private set
            {
                m_IsRequeteCopied = value;
                OnPropertyChanged(NomPropriete_IsRequeteCopied);
            }
        }

        #endregion

        #region Retour Requête

        /// <summary>
        /// Stores the raw reply; the public getter masks it on read. The notification tells
        /// bindings to re-read the masked form.
        /// </summary>
        private void SetRetourRequeteAffiched(string pRetourRequeteAffiched)
        {
            m_RetourRequeteAffiched = pRetourRequeteAffiched;

            OnPropertyChanged(NomPropriete_RetourRequeteAffiched);
        }

        /// <summary>Retour requête</summary>
        public string RetourRequeteAffiched
        {
            get
            {
                // Masking happens on every read using the current m_AccessToken. While no token is
                // stored, the text comes back unchanged.
                return RemplaceTokenhParTokenMasque(m_RetourRequeteAffiched);
            }
        }

        public ICommand CopierRetourRequeteCommand
        {
            get
            {
                if (m_CopierRetourRequeteCommand == null)
                    m_CopierRetourRequeteCommand = new DelegateCommand(CopierRetourRequete);

                return m_CopierRetourRequeteCommand;
            }
        }

        private void CopierRetourRequete()
        {
            // Copies the stored raw text rather than the masked getter value, so the clipboard
            // receives the full token.
            ClipboardHelper.SetText(m_RetourRequeteAffiched);

            IsRequeteCopied = false;
            IsRetourRequeteCopied = true;

            IsIframeCopied = false;
        }

        public bool IsRetourRequeteCopied
        {
            get
            {
                return m_IsRetourRequeteCopied;
            }
            private set
            {
                m_IsRetourRequeteCopied = value;
                OnPropertyChanged(NomPropriete_IsRetourRequeteCopied);
            }
        }

        #endregion

        #region StatusRetourRequete

        /// <summary>
        /// The setter also notifies LibelleStatutRetourRequete, because that label is computed from
        /// this value.
        /// </summary>
        public ConnexionResult StatusRetourRequete
        {
            get
            {
                return m_StatusRetourRequete;
            }
            private set
            {
                m_StatusRetourRequete = value;
                OnPropertyChanged(NomPropriete_StatusRetourRequete);
                OnPropertyChanged(NomPropriete_LibelleStatutRetourRequete);
            }
        }

        public string LibelleStatutRetourRequete
        {
            get
            {
                // A rejected request with HTTP 401 gives RetourErreur and the label "401". A
                // transport exception gives EchecConnexion and the translated error text.
                switch (m_StatusRetourRequete)
                {
                    case ConnexionResult.EnCours:
                        return Traduction.rs_EnAttente;

                    case ConnexionResult.RetourOk:
                    case ConnexionResult.RetourErreur:
                        // RecuperationAccessTokenAsync sets m_HttpHttpStatusCode before
                        // StatusRetourRequete, because that setter's notification makes the view
                        // read this label at once.
                        return m_HttpHttpStatusCode.HasValue ? ((int)m_HttpHttpStatusCode.Value).ToString() : Traduction.rs_Erreur;

                    case ConnexionResult.EchecConnexion:
                        return Traduction.rs_Erreur;
                        
                    default:
                        // Any other status value gives a null label.
                        return null;
                }
            }
        }

        #endregion


        #region Iframe
        /// <summary>
        /// Width and height come from LargeurApercu and HauteurApercu, so with the defaults the
        /// snippet carries width="720" height="400". It returns null until a preview URL exists.
        /// </summary>
        private string GetUrlDashboardIframe()
        {
            if (!string.IsNullOrEmpty(m_UrlMasque))
            {
                return $"<iframe id=\"VelmeRexDashboardViewerInstance\" name=\"VelmeRexDashboardViewerInstance\" width=\"{LargeurApercu.ToString()}\" height=\"{HauteurApercu.ToString()}\" src=\"{m_UrlMasque}\"></iframe>";
            }
            else
            {
                return null;
            }
        }

        /// <summary>Iframe</summary>
        public string IframeAffiched
        {
            get
            {
                // Same text the copy command produces, but with the token shortened.
                return RemplaceTokenhParTokenMasque(GetUrlDashboardIframe());
            }
        }

        public ICommand CopierIframeCommand
        {
            get
            {
                if (m_CopierIframeCommand == null)
                    m_CopierIframeCommand = new DelegateCommand(CopierIframe);

                return m_CopierIframeCommand;
            }
        }

        private void CopierIframe()
        {
            // Rebuilds the snippet without masking, so the clipboard gets the URL with the full
            // token.
            ClipboardHelper.SetText(GetUrlDashboardIframe());
            IsRequeteCopied = false;
            IsRetourRequeteCopied = false;
            IsIframeCopied = true;
        }

        public bool IsIframeCopied
        {
            get
            {
                return m_IsIframeCopied;
            }
            private set
            {
                m_IsIframeCopied = value;
                OnPropertyChanged(NomPropriete_IsIframeCopied);
            }
        }
        #endregion

        #region Options de rendu
        /// <summary>Charger le code de rendu</summary>
        public bool IsResponsive
        {
            get
            {
                return m_IsResponsive;
            }
            set
            {
                // Changing this option rebuilds the preview URL with the current token and reloads
                // the WebView. Before a token exists, m_AccessToken is null and concatenation
                // leaves the accessstoken value empty.
                m_IsResponsive = value;
                OnPropertyChanged(NomPropriete_IsResponsive);
                ChargerCodePreview(m_AccessToken, m_IsResponsive, m_IsVerticalStretch);
            }
        }

        /// <summary>Remplir tout l'espace</summary>
        public bool IsVerticalStretch
        {
            get
            {
                return m_IsVerticalStretch;
            }
            set
            {
                // Same reload path as IsResponsive, passing both current option values.
                m_IsVerticalStretch = value;
                OnPropertyChanged(NomPropriete_IsVerticalStretch);
                ChargerCodePreview(m_AccessToken, m_IsResponsive, m_IsVerticalStretch);
            }
        }

        #endregion
        #region Options de position
        public double HauteurApercu
        {
            get
            {
                return m_HauteurApercu;
            }
            set
            {
                // Height feeds both the iframe snippet and the centring margins, hence the three
                // notifications.
                m_HauteurApercu = value;

                OnPropertyChanged(NomPropriete_HauteurApercu);
                OnPropertyChanged(NomPropriete_IframeAffiched);
                OnPropertyChanged(NomPropriete_MarginApercuWebView);
            }
        }

        /// <summary>
        /// Returns {vertical, horizontal} margins that centre the preview in scrollViewer: half the
        /// free space on each axis, or 1 when the preview is as large as the viewer or larger. A
        /// 600×1000 viewer with the default 400×720 preview gives {100, 140}; a 300-high viewer
        /// gives a vertical margin of 1.
        /// </summary>
        public double[] MarginApercuWebView
        {
            get
            {
                double? lHauteur = scrollViewer.ActualHeight - HauteurApercu;
                double? lLargeur = scrollViewer.ActualWidth - LargeurApercu;

                if (lHauteur <= 0)
                {
                    lHauteur = 1;
                }
                else
                {
                    lHauteur = lHauteur / 2;
                }

                if (lLargeur <= 0)
                {
                    lLargeur = 1;
                }
                else
                {
                    lLargeur = lLargeur / 2;
                }

                return new double[] { Convert.ToDouble(lHauteur), Convert.ToDouble(lLargeur) };
            }
        }

        /// <summary>
        /// The margins depend on scrollViewer's actual size, which changes without any setter here
        /// running, so resizing must re-raise the notification.
        /// </summary>
        public void OnSizeChangedRefreshMargins(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged(NomPropriete_MarginApercuWebView);
        }

        public double LargeurApercu
        {
            get
            {
                return m_LargeurApercu;
            }
            set
            {
                // Width feeds the iframe snippet and the margins just as the height does.
                m_LargeurApercu = value;

                OnPropertyChanged(NomPropriete_LargeurApercu);
                OnPropertyChanged(NomPropriete_IframeAffiched);
                OnPropertyChanged(NomPropriete_MarginApercuWebView);
            }
        }
        #endregion
       

        #region WebView
        /// <summary>
        /// Assigning Source starts navigation. It is skipped while webView does not exist or no
        /// address is set.
        /// </summary>
        private void ChargerApercu()
        {
            if (webView != null && !string.IsNullOrEmpty(AdressePrevisualisationDashboard))
                webView.Source = new Uri(AdressePrevisualisationDashboard);
        }

        /// <summary>
        /// The wait cursor and IsLoading stay on from navigation start until NavigationCompleted
        /// resets them.
        /// </summary>
        private void WebView_NavigationStartingAsync(object pSender, CoreWebView2NavigationStartingEventArgs pEventArgs)
        {
            WindowHelper.SetCursorWait();
            IsLoading = true;
        }

        private void WebView_NavigationCompletedAsync(object pSender, CoreWebView2NavigationCompletedEventArgs pEventArgs)
        {
            WindowHelper.SetCursorNull();
            IsLoading = false;
        }
        #endregion

        #region Commandes
        public bool IsLoading
        {
            get
            {
                return m_IsLoading;
            }
            set
            {
                m_IsLoading = value;
                OnPropertyChanged(NomPropriete_IsLoading);
            }
        }

        public ICommand RetourParametresCommand
        {
            get
            {
                if (m_RetourParametresCommand == null)
                    m_RetourParametresCommand = new DelegateCommand(this.RetourParametres);

                return m_RetourParametresCommand;
            }
        }

        /// <summary>
        /// Closes without setting m_IsClosed, so IsCloseForced stays false.
        /// </summary>
        private void RetourParametres()
        {
            this.Close();
        }

        public ICommand FermerApercuCommand
        {
            get
            {
                if (m_FermerApercuCommand == null)
                    m_FermerApercuCommand = new DelegateCommand(this.FermerApercu);

                return m_FermerApercuCommand;
            }
        }

        /// <summary>
        /// The flag is set before Close, so it is already true when closing handlers and the caller
        /// check IsCloseForced.
        /// </summary>
        private void FermerApercu()
        {
            SetIsClosed(true);
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs pEventArgs)
        {
            // The WebView2 control is disposed before the base closing logic runs and cannot be
            // used after this point.
            webView.Dispose();
            base.OnClosing(pEventArgs);
        }

        #endregion
        #endregion
        #region Méthodes privées métier
        /// <summary>
        /// Plain concatenation with no separator added, so the base must already end with one: "X/"
        /// gives "X/.IdentityAuthentication/connect/token".
        /// </summary>
        private string MiseEnFormeUrlAuthentification(string pUrlBase)
        {
            return pUrlBase + ".IdentityAuthentication/connect/token";
        }

        /// <summary>
        /// bool.ToString gives "True"/"False", lowered here to "true"/"false". Token "abc" with
        /// both options on gives
        /// "...Preview.aspx?accessstoken=abc&amp;responsive=true&amp;verticalstretch=true".
        /// </summary>
        private string MiseEnFormeUrlPreviewDashboard(string pAccessToken, bool pIsResponsive, bool pIsVerticalStretch)
        {
            return m_UrlBase + "VelmeRex.RM/GestionBI/Dashboard/Preview.aspx?accessstoken=" + pAccessToken + "&responsive=" + pIsResponsive.ToString().ToLower() + "&verticalstretch=" + pIsVerticalStretch.ToString().ToLower();
        }

        /// <summary>
        /// Returns the input unchanged when it is empty, when no token is stored, or when the
        /// case-sensitive search finds no token. Otherwise it keeps the first and last five
        /// characters: "ABCDEFGHIJKL" becomes "ABCDE***HIJKL" wherever it appears.
        /// </summary>
        private string RemplaceTokenhParTokenMasque(string pContenu)
        {
            if (string.IsNullOrEmpty(pContenu) || string.IsNullOrEmpty(m_AccessToken))
            {
                return pContenu;
            }

            if (!pContenu.Contains(m_AccessToken, StringComparison.Ordinal))
            {
                return pContenu;
            }

            string lTokenMasque = $"{m_AccessToken.Substring(0, 5)}***{m_AccessToken.Substring(m_AccessToken.Length - 5, 5)}";

            return StringHelper.Remplacer(pContenu, m_AccessToken, lTokenMasque, StringComparison.OrdinalIgnoreCase);
        }

        // JIRA : RAP-11185
        private string GetRequeteAffiched()
        {
            // Requête
            string lCorpsRequeteAffichee = $"POST {m_UrlAuthentification} HTTP/1.1";

            // Builds a readable HTTP form of the token request with one key=value per line. Values
            // are not URL-encoded, so this is display text rather than a literal body.
            lCorpsRequeteAffichee += Environment.NewLine + $"Content-Type: application/x-www-form-urlencoded";

            // Body requête
            lCorpsRequeteAffichee += Environment.NewLine + string.Format("{0}={1}", "client_id", m_ParametresSuperviseurOptionsRapport.GetClientId());
            lCorpsRequeteAffichee += Environment.NewLine + string.Format("{0}={1}", "client_secret", m_ParametresSuperviseurOptionsRapport.GetClientSecret());
            lCorpsRequeteAffichee += Environment.NewLine + string.Format("{0}={1}", "grant_type", m_ParametresSuperviseurOptionsRapport.GetGrantType());
            lCorpsRequeteAffichee += Environment.NewLine + string.Format("{0}={1}", "scope", m_ParametresSuperviseurOptionsRapport.GetScope());

            // Paramètres body de la requête
            foreach (System.Collections.Generic.KeyValuePair<string, string> lValeur in m_ParametresSuperviseurOptionsRapport.GetListeParametreOptionsRapport())
            {
                // Extra parameters follow in the order the list returns them, the same list the
                // real request passes as Parameters.
                lCorpsRequeteAffichee += Environment.NewLine + string.Format("{0}={1}", lValeur.Key, lValeur.Value);
            }

            return lCorpsRequeteAffichee;
        }
        #endregion

        #region API - Retour Code (Requete)

        // JIRA : RAP-11123
        private async void RecuperationAccessTokenAsync()
        {
            // A new client is created for each call of this method.
            HttpClient lHttpClient = new HttpClient();

            // Filled from the same credential getters as GetRequeteAffiched, so the displayed
            // request matches what is sent.
            ClientCredentialsTokenRequest lClientCredentialsTokenRequest = new ClientCredentialsTokenRequest();
            lClientCredentialsTokenRequest.Address = m_UrlAuthentification;
            lClientCredentialsTokenRequest.GrantType = m_ParametresSuperviseurOptionsRapport.GetGrantType();
            lClientCredentialsTokenRequest.ClientId = m_ParametresSuperviseurOptionsRapport.GetClientId();
            lClientCredentialsTokenRequest.ClientSecret = m_ParametresSuperviseurOptionsRapport.GetClientSecret();
            lClientCredentialsTokenRequest.Scope = m_ParametresSuperviseurOptionsRapport.GetScope();
            lClientCredentialsTokenRequest.Parameters = new Parameters(m_ParametresSuperviseurOptionsRapport.GetListeParametreOptionsRapport());

            // IdentityModel reports failures through IsError and ErrorType on the response instead
            // of throwing, and the branches below rely on that.
            TokenResponse lTokenResponse = await lHttpClient.RequestClientCredentialsTokenAsync(lClientCredentialsTokenRequest);

            if (lTokenResponse.IsError)
            {
                // An Exception error means no HTTP response came back, for example an unreachable
                // endpoint, so there is no status code to show.
                if (lTokenResponse.ErrorType == ResponseErrorType.Exception && lTokenResponse.Exception != null)
                {
                    m_HttpHttpStatusCode = default;

                    // Includes the messages of every inner exception, not only the outer one.
                    string lErreurException = RecupererTotalMessage(lTokenResponse.Exception);

                    SetRetourRequeteAffiched(lErreurException);

                    StatusRetourRequete = ConnexionResult.EchecConnexion;
                }
                else
                {
                    // The server replied with an error: the status code is kept for the label, and
                    // Error carries the server's error text.
                    m_HttpHttpStatusCode = lTokenResponse.HttpStatusCode;
                    SetRetourRequeteAffiched(lTokenResponse.Error);
                    StatusRetourRequete = ConnexionResult.RetourErreur;
                }

                // Clears the loading flag, since no navigation follows on this path.
                IsLoading = false;
            }
            else
            {
                // The status code is stored before StatusRetourRequete, whose setter refreshes the
                // label.
                m_HttpHttpStatusCode = lTokenResponse.HttpStatusCode;
                StatusRetourRequete = ConnexionResult.RetourOk;

                // Serializes the whole response, raw token included; the RetourRequeteAffiched
                // getter masks it when the text is read.
                SetRetourRequeteAffiched(JsonConvert.SerializeObject(lTokenResponse, Newtonsoft.Json.Formatting.Indented));
                if (!string.IsNullOrEmpty(lTokenResponse.AccessToken))
                {
                    m_AccessToken = lTokenResponse.AccessToken;
                    ChargerCodePreview(m_AccessToken, IsResponsive, IsVerticalStretch);
                }
                else
                {
                    // Replaces the serialized reply with a translated message naming the missing
                    // access_token key. The status stays RetourOk and no preview loads.
                    SetRetourRequeteAffiched(string.Format(Traduction.rs_CleXAbsenteRetourServeurAuthentification, "access_token"));
                }
            }
        }

        /// <summary>
        /// Works recursively, outermost message first, with a blank line before each inner message:
        /// outer "A" and inner "B" give "A", two newlines, then "B".
        /// </summary>
        private string RecupererTotalMessage(Exception pException)
        {
            string lExceptionMessage = pException.Message;

            if (pException.InnerException != null)
            {
                lExceptionMessage += Environment.NewLine + Environment.NewLine;

                lExceptionMessage += RecupererTotalMessage(pException.InnerException);
            }

            return lExceptionMessage;
        }




        /// <summary>
        /// Raw, unmasked reply text; read directly only by the copy command.
        /// </summary>
        private string m_RetourRequeteAffiched;

        /// <summary>
        /// Keeps the enum's default value until the token request finishes.
        /// </summary>
        private ConnexionResult m_StatusRetourRequete;


        private bool m_IsRequeteCopied;

        private bool m_IsRetourRequeteCopied;


        // JIRA : RAP-11123 FIN
        #endregion

        #region API - Retour Cookies

        // JIRA : RAP-11111
        private void ChargerCodePreview(string pAccessToken, bool pIsResponsive, bool pIsVerticalStretch)
        {
            // JIRA : RAP-11167
            m_UrlMasque = MiseEnFormeUrlPreviewDashboard(pAccessToken, pIsResponsive, pIsVerticalStretch);

            // The iframe snippet is read from m_UrlMasque, so it is notified as soon as the new
            // URL is stored.
            OnPropertyChanged(NomPropriete_IframeAffiched);

            // Setting the address notifies bindings, and ChargerApercu then navigates the WebView
            // to it.
            AdressePrevisualisationDashboard = m_UrlMasque;
            ChargerApercu();
        }
        #endregion

        #region Propriétés

        public override string NomUniquePourSizeForm => "RecuperationCookies";

        /// <summary>
        /// Each name is computed once from a property expression, so the OnPropertyChanged calls
        /// stay tied to their properties if one is renamed.
        /// </summary>
        private static readonly string NomPropriete_AdressePrevisualisationDashboard = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.AdressePrevisualisationDashboard);

        private static readonly string NomPropriete_Requete = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.Requete);

        private static readonly string NomPropriete_IsRequeteCopied = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IsRequeteCopied);

        private static readonly string NomPropriete_RetourRequeteAffiched = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.RetourRequeteAffiched);

        private static readonly string NomPropriete_IsRetourRequeteCopied = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IsRetourRequeteCopied);

        private static readonly string NomPropriete_StatusRetourRequete = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.StatusRetourRequete);

        private static readonly string NomPropriete_LibelleStatutRetourRequete = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.LibelleStatutRetourRequete);

        private static readonly string NomPropriete_IframeAffiched = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IframeAffiched);

        private static readonly string NomPropriete_IsIframeCopied = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IsIframeCopied);

        private static readonly string NomPropriete_IsResponsive = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IsResponsive);

        private static readonly string NomPropriete_IsVerticalStretch = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IsVerticalStretch);

        private static readonly string NomPropriete_HauteurApercu = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.HauteurApercu);

        private static readonly string NomPropriete_MarginApercuWebView = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.MarginApercuWebView);

        private static readonly string NomPropriete_LargeurApercu = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.LargeurApercu);

        private static readonly string NomPropriete_IsLoading = ReflexionHelper<DashboardPreviewWindow>.GetNomMembreAvecAjout(pForm => pForm.IsLoading);

        private string m_AdressePrevisualisationDashboard;

        private bool m_IsClosed;

        private string m_Requete;

        /// <summary>
        /// Null before any reply and after a connection failure; LibelleStatutRetourRequete then
        /// shows the error text instead of a number.
        /// </summary>
        private HttpStatusCode? m_HttpHttpStatusCode;

        private bool m_IsIframeCopied;

        /// <summary>
        /// Both rendering options start true, so the first preview URL carries responsive=true and
        /// verticalstretch=true.
        /// </summary>
        private bool m_IsResponsive = true;

        private bool m_IsVerticalStretch = true;

        /// <summary>
        /// Default preview size of 400 high by 720 wide, used by the iframe snippet and the margin
        /// computation.
        /// </summary>
        private double m_HauteurApercu = 400;

        private double m_LargeurApercu = 720;

        private bool m_IsLoading;

        /// <summary>
        /// Environment handed in by the caller and used only by EnsureCoreWebView2Async.
        /// </summary>
        private readonly CoreWebView2Environment CoreWebView2Environment;

        private ICommand m_CopierRequeteCommand;

        private ICommand m_CopierRetourRequeteCommand;

        private ICommand m_CopierIframeCommand;

        private ICommand m_RetourParametresCommand;

        private ICommand m_FermerApercuCommand;
        #endregion

    }
}
