using System;
using MelmeTro;

namespace OAuthClient
{
   //******************************************************************************* 
   /// <summary> 
   /// Represents a storage that stores the documents on Microsoft Sharepoint that uses the 
   /// SOAP API
   /// </summary>
   internal partial class SharePointSoapStorage : StorageBase, IStorage
   {
      /// <summary>
      /// The parameters for this connection
      /// </summary>
      private readonly ConnectionContext m_params;
      /// <summary>
      /// The Download event to use
      /// </summary>
      private readonly HttpResponseHandler m_download_event = null;

      /// <summary>
      /// The SharePoint client to use
      /// </summary>
      private readonly SharePointSoapSession m_client;

      //*******************************************
      /// <summary>
      /// Constructor for the <see cref="SharePointSoapStorage"/> class 
      /// </summary>
      public SharePointSoapStorage(ConnectionContext a_params, HttpResponseHandler a_download_event)
      {
         m_params = a_params; m_download_event = a_download_event;
            
         m_client = new SharePointSoapSession(m_params);

         m_client.AddOption("AllowTransferEventOnly=true");
         m_client.AddOption("TransferredDataLimit=10000000");
            
         String uid = m_params.GetAttribute("user");
         String pwd = m_params.GetAttribute("password");
         String base_url = m_params.GetAttribute("StorageBaseURL");

         if (StringUtil2.Tk(base_url))
            throw new MIRORELException("", "StorageBaseURL is required to connect to SharePoint SOAP service!");

         bool use_sso = StringUtil2.kd(m_params.GetAttribute("UseSSO"), false);
         String sp_ed = StringUtil2.kq(m_params.GetAttribute("sharepointedition"), "SharepointOnline");
         String auth_scheme = StringUtil2.kq(m_params.GetConnectionProperty(""), "None").ToLower();
            
         if(StringUtil2.kC(sp_ed, "SharepointOnPremise"))
         {
            if (auth_scheme.Equals("basic"))
               m_client.SetAuthMode(0);
            else if (auth_scheme.Equals("digest"))
               m_client.SetAuthMode(1);
            else if (auth_scheme.Equals("proprietary"))
               m_client.SetAuthMode(2);
            else if (auth_scheme.Equals("none"))
               m_client.SetAuthMode(3);
            else if (auth_scheme.Equals("ntlm"))
               m_client.SetAuthMode(4);
            else if (auth_scheme.Equals("negotiate"))
            {
               m_client.SetAuthMode(5);
               m_client.AddOption("AllowNTLMFallback=True");
               m_client.AddOption("PreAuthenticate=True");
               m_client.AddOption("RetryErrorCodes=415");
            }
            else if (auth_scheme.Equals("forms"))
               m_client.AddOption("FormBasedAuth=True");
         }
         else
            m_client.SetAuthMode(7);

         m_client.AddOption("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");

         ((SharePointOnlineClient)m_client).SetServerUrl(base_url);
         m_client.SetProgressSink(m_download_event);

         if(use_sso)
         {
            m_client.AddOption("SPOnlineSSO=true");
            m_client.AddOption("FollowRedirects=1");
         }

         String cookies = m_params.GetAttribute("cookies");

         if (!StringUtil2.Tk(cookies))
         {
            if (StringUtil2.kC(sp_ed, "SharepointOnPremise") && use_sso)
            {
               m_client.AddOption("httpcookies=" + cookies);
            }
            else
            {
               m_client.AddOption("SPOnlineSecurityCookies=" + cookies);
            }
         }
         else
         {
            m_client.SetUsername(uid);
            m_client.SetMethodName(pwd);
         }
            
         // add security, proxy, firewall and ssl parameters
         ConnectionSettings2.ConfigureSecurity(m_client, a_params);
         ConnectionSettings2.ConfigureProxy((ConnectionSettings2.IProxyOptions)m_client, a_params);
         ConnectionSettings2.ConfigureFirewall(m_client, a_params);
         ConnectionSettings2.ConfigureSsl(m_client, a_params);
      }
        
      #region /* Implementation of IStorage */ 
      
      //*******************************************
      /// <summary>
      /// Uploads a document to Sharepoint
      /// </summary>
      /// <param name="auri">The URI path of where to store the document,
      /// including the name of the document</param>
      public void nwO(StorageItem auri)
      {
         try
         {
            m_client.AddOption("AllowTransferEventOnly=true");
            ConnectionSettings2.UploadFile((ConnectionSettings2.IFileListingSession)m_client, m_download_event, auri);
         }
         finally
         {
            m_client.AddOption("AllowTransferEventOnly=false");
         }
      }

      //*******************************************
      /// <summary>
      /// Gets a list of the documents in the folder with the spcified URI path
      /// </summary>
      /// <param name="auri">The URI path of the folder to get the documents
      /// from</param>
      public FilteredNodeList nwz(StorageItem auri)
      {
         try
         {
            m_client.AddOption("StoreDocumentList=true");
            m_client.AddOption("AllowTransferEventOnly=false");
            return ConnectionSettings2.ListDirectory(m_client, m_params, m_download_event, auri.GetPath());
         }
         finally
         {
            m_client.AddOption("StoreDocumentList=false");
            m_client.AddOption("AllowTransferEventOnly=true");
         }
      }
      
      //*******************************************
      /// <summary>
      /// Cancels a current operation on this storage
      /// </summary>
      public void nwU()
      {
         if (m_download_event != null)
            m_download_event.fireCancel(); 

         m_client.Abort();
      }
      
      //*******************************************
      /// <summary> 
      /// Determines if a document already exists at the specified URI path
      /// </summary> 
      /// <param name="auri">The URI path to check for an existing document</param>
      /// <returns>True if an object at the specified path already exists, false
      /// otherwise</returns>
      public bool nJQ(StorageItem auri)
      {
         try
         {
            String path = auri.GetPath();
            
            if (!path.StartsWith("/"))
               path = "/" + path;
            
            // Strip off the file name
            int idx = path.LastIndexOf("/");
            String folderPath = StringHelper.S(path, 0, idx);
            String fileName = (idx + 1) == path.Length ? "" : 
            StringHelper.S(path, idx + 1);
            m_client.ChangeDirectory(folderPath);
            m_client.SetContentType(fileName);
            return true;
         }
         catch(Exception ex)
         {
            UriParser.LogError(this.m_params.GetLogger(), ex);
            return false;
         }
      }

      //*******************************************
      /// <summary> 
      /// Copy not implemented 
      /// </summary> 
      public void hp(StorageItem asrc, StorageItem adest)
      {
          throw new TimeParseException("The 'COPY' operation is not supported for this storage."); 
      }

      //*******************************************
      /// <summary> 
      /// Move not implemented 
      /// </summary> 
      public void hI(StorageItem asrc, StorageItem adest)
      {
          throw new TimeParseException("The 'MOVE' operation is not supported for this storage."); 
      }

      //*******************************************
      /// <summary> 
      /// Upload not implemented 
      /// </summary> 
      public void he(StorageItem adest, BinaryValue src_doc)
      {
          throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage."); 
      }
      
      //*******************************************
      /// <summary>
      /// Closes this storage, performs any cleanup needed
      /// </summary>
      public void On()
      {
         if (m_download_event != null) 
            m_download_event.GetCapturedHeaders();

         m_client.Dispose();
      }
      #endregion

      #region /* Utility methods */

      /// <summary>
      /// Gets the connection types served by this storage
      /// </summary>
      /// <returns>The connection types supported by this storage</returns>
      public static ConnectionType[] attrs()
      {
         return new ConnectionType[] { ConnectionType.S_SHARE }; 
      }
      #endregion
   }
}
