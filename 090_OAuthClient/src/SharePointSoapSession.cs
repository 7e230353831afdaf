/*
 * Adapts the SharePoint SOAP client to the ConnectionSettings2 session and option interfaces, so
 * the shared listing, download and upload helpers and the proxy, firewall and SSL configuration
 * can drive it. A remote path stored by ChangeDirectory is split by SplitRemotePath into the
 * library, which is its first segment, and the path inside that library. BeginListing, Finish,
 * Reset and SetContentType each switch to that library before listing, downloading, uploading or
 * setting the server URL. Options travel as "Name=value" text through GetPropertyValue, and the
 * firewall and proxy setters forward straight to httpRequest.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
   //******************************************************************************* 
   /// <summary>
   /// SharePoint SOAP client used by the document storage to list,
   /// download and upload documents, with the HTTP, proxy, firewall
   /// and SSL options applied to its requests.
   /// </summary>
   internal sealed class SharePointSoapSession : SharePointClient, ConnectionSettings2.IFileListingSession, ConnectionSettings2.IFirewallOptions, ConnectionSettings2.IProxyOptions, ConnectionSettings2.IOptionSink, ConnectionSettings2.ISslOptions
   {
      private readonly String m_ssl_cert;
      private readonly ILogger m_logger;
      private readonly ConnectionContext m_params; 
      private readonly ItemList<string> m_custom_options;
      private String m_remote_file_path;
      private String m_file_name;
      private IBinarySink m_download_event;
      private String m_folder_path;

      public SharePointSoapSession(ConnectionContext conn)
        : base(null)
      {
         //Set the context used to connect
         this.SetContext(conn.GetContext());

         this.SetHttpSettings(this.CreateHttpSettings());

         this.m_params = conn;
         m_custom_options = ConnectionSettings2.GetSensitiveParams(m_params); 

         m_ssl_cert = StringUtil2.kq(conn.GetAttribute("SSLServerCert"), conn.GetAttribute("SSLCert"));
         m_logger = conn.GetLogger();
      }

      public void SetProgressSink(Object o)
      {
         // A null or non-IBinarySink argument is ignored without error, leaving any earlier sink
         // in place.
         if (o is IBinarySink)
         {
            m_download_event = (IBinarySink)o;
            this.q(m_download_event);
         }
      }

      /// <summary>
      /// Needs ChangeDirectory first: SplitRemotePath calls StartsWith on the stored path, so a
      /// null path throws NullReferenceException.
      /// </summary>
      public void BeginListing()
      {
         SplitRemotePath(this, false);

         if (m_remote_file_path.Length > 1)
         {
            //A full folder is being provided, need to strip to only the root
            if (m_remote_file_path.Contains("/"))
            {
               // The whole path, library segment included, is sent as the Subfolder option; a bare
               // library name such as "Docs" sets no subfolder.
               this.GetPropertyValue("Subfolder=" + m_remote_file_path);
            }
         }

         this.ChangeLibrary(m_folder_path);

         this.GetParamCount();
         // Clears the Subfolder option after GetParamCount so later requests on this session start
         // from the library root.
         this.GetPropertyValue("Subfolder=");
      }

      public Int32 GetEntryCount()
      {
         // Int32.Parse throws FormatException if the property is not a whole number and
         // ArgumentNullException if it is null.
         return Int32.Parse(this.GetPropertyValue("DocumentCount")); 
      }
      public Boolean IsDirectory(int i)
      {
         // Boolean.Parse accepts "True" or "False" in any case, with surrounding whitespace, and
         // throws FormatException otherwise.
         return Boolean.Parse(this.GetPropertyValue("DocumentIsFolder[" + i + "]")); 
      }
      public String GetEntryName(int i)
      {
         return this.GetPropertyValue("DocumentFileName[" + i + "]");
      }
      public String GetModifiedTime(int i)
      {
         return this.GetPropertyValue("DocumentModified[" + i + "]") + " GMT";
      }
      public String GetCreatedTime(int i)
      {
         return this.GetPropertyValue("DocumentCreated[" + i + "]") + " GMT"; 
      }

      public void ChangeDirectory(String s)
      {
         m_remote_file_path = s;
      }

      public void SetFileName(String s)
      {
         this.m_file_name = s;
      }

      public void Finish()
      {
         // Example: after ChangeDirectory("/Lib/a/b") and SetFileName("f.txt"), the split gives
         // library "Lib" and path "a/b", so "a/b/f.txt" is downloaded. After
         // ChangeDirectory("/Lib") the path becomes empty and just "f.txt" is used.
         SplitRemotePath(this, true);
         this.ChangeLibrary(m_folder_path);
         String file_path = StringUtil2.Tk(m_remote_file_path) ?
            this.m_file_name : m_remote_file_path + "/" + this.m_file_name;

         this.DownloadDocument(file_path);
      }

      public void Reset()
      {
         // Same split and path joining as Finish, but the result is uploaded with PutDocument. A
         // second split without a new ChangeDirectory would strip another leading segment, because
         // the stored path was already rewritten.
         SplitRemotePath(this, true);
         this.ChangeLibrary(m_folder_path);

         String file_path = StringUtil2.Tk(m_remote_file_path) ?
            this.m_file_name : m_remote_file_path + "/" + this.m_file_name;

         this.PutDocument(file_path);
      }

      public void SetContentType(String s) 
      {
         SplitRemotePath(this, true); 
         this.ChangeLibrary(m_folder_path); 
         this.SetServerUrl(StringUtil2.Tk(m_remote_file_path) ? s : m_remote_file_path + "/" + s);
      }

      public void SetDownloadSink(BinaryValue s)
      {
         this.SetResponseState(s);
      } 

      public void SetUploadSink(BinaryValue s)
      {
         this.SetRequestState(s);
      }
        
   
      /// <summary>
      /// Static, but it reads and rewrites the given instance's fields. With forFile false it only
      /// removes the leading slash and records the library, so "/Lib/a/b" keeps path "Lib/a/b".
      /// With forFile true it also drops the library segment, giving "a/b", or it empties the path
      /// when no slash remains.
      /// </summary>
      private static void SplitRemotePath(SharePointSoapSession theClient, bool forFile) 
      {
         string remote_path = theClient.m_remote_file_path;
         string remote_folder = theClient.m_folder_path;

         //Remove leading forward slash
         if (remote_path.StartsWith("/"))
            remote_path = StringHelper.S(remote_path, 1);

         remote_folder = remote_path;

         //If there are slashes remaining, get the root
         if (remote_path.Contains("/"))
         {
            int idx = remote_path.IndexOf("/");

            if (idx != -1)
               remote_folder = StringHelper.S(remote_path, 0, idx);

            if (forFile)
               remote_path = StringHelper.S(remote_path, idx + 1);
         }
         else if (forFile)
         {
            remote_path = "";
         }

         theClient.m_remote_file_path = remote_path;
         theClient.m_folder_path = remote_folder;
      }

      #region /* HTTPOptions */
      public void ClearFirewall()
      {         
      }

      public void SetFirewallHost(String a_cert)
      {
         this.httpRequest.SetFirewallServer(a_cert);
      }

      public void SetFirewallPort(int a_timeout)
      {
         this.httpRequest.SetFirewallPort(a_timeout);
      }

      public void SetFirewallUser(String a_state)
      {
         this.httpRequest.SetFirewallUser(a_state);
      }
 
      public void SetFirewallPassword(String a_resource)
      {
         this.httpRequest.SetFirewallPassword(a_resource);
      }

      /// <summary>
      /// Codes 0 to 3 map to none, tunnel, socks4 and socks5; any other value falls back to none.
      /// </summary>
      public void SetFirewallType(int a_proxy_type)
      {
         //Proxy types none = 0|tunnel|socks4|socks5
         if (a_proxy_type == 0)
            this.httpRequest.SetFirewallType("none");
         else if (a_proxy_type == 1)
            this.httpRequest.SetFirewallType("tunnel");
         else if (a_proxy_type == 2)
            this.httpRequest.SetFirewallType("socks4");
         else if (a_proxy_type == 3)
            this.httpRequest.SetFirewallType("socks5");
         else
            this.httpRequest.SetFirewallType("none"); 
      }

      public void SetClientCertificate(int a_port, String a_server, String a_username, String a_password)
      {
         this.httpRequest.SetDebugLevel(a_port);
         this.httpRequest.SetSslClientCertificate(a_server);
         this.httpRequest.SetSslClientCertificatePassword(a_username);
         this.httpRequest.SetSslClientCertificateSubject(a_password); 
      }

      public void LoadCertificateBytes(byte[] a_data)
      {
         throw new NotSupportedException("Loading a certificate from bytes is not supported.");
      }

      public void LoadCertificateFile(String a_data)
      {
         this.httpRequest.SetSslCertificate(a_data);
      }

      public void SetServerCertificate(int a_port, String a_server, String a_username, String a_password)
      {
         throw new NotSupportedException("Setting a server certificate is not supported.");
      }

      public void SetProxy(String a_file, int a_size)
      {
         this.httpRequest.SetProxyServer(a_file);
         this.httpRequest.SetProxyPort(a_size);
      }

      public void SetProxyAuthScheme(String a_file)
      {
         this.httpRequest.SetProxyAuthScheme(a_file);
      }

      public void SetProxyUser(String a_file)
      {
         this.httpRequest.SetProxyUser(a_file);
      }

      public void SetProxyPassword(String a_file)
      {
         this.httpRequest.SetProxyPassword(a_file);
      }

      /// <summary>
      /// Codes 0 to 3 map to auto, always, never and tunnel. Any other value makes no call, so the
      /// previous SSL proxy type stays in effect.
      /// </summary>
      public void SetProxyType(int a_type)
      {
         //auto|always|never|tunnel
         if (a_type == 0)
            this.httpRequest.SetProxySslType("auto");
         else if (a_type == 1)
            this.httpRequest.SetProxySslType("always");
         else if (a_type == 2)
            this.httpRequest.SetProxySslType("never");
         else if (a_type == 3)
            this.httpRequest.SetProxySslType("tunnel");
      }

      public void SetProxyAutoDetect(bool a_follow)
      {
         this.httpRequest.SetProxyAuto(a_follow ? "true" : "false"); 
      }

      public String AddOption(String name)
      {
         // Expects "Name=value" text, as SharePointSoapStorage sends, and returns whatever
         // GetPropertyValue gives back.
         try
         {
            return this.GetPropertyValue(name);
         }
         catch (MelmeTro.MIRORELException ex)
         {
            // MIRORELException is rethrown as AdapterException with the same message and the
            // original as inner exception; other exception types pass through unchanged.
            throw new AdapterException(ex.GetMessage(), ex);
         }
      }
      #endregion
   }
}
