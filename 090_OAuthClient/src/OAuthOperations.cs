using System;
using MelmeTro;

namespace OAuthClient
{
   //******************************************************************************* 
   /// <summary> 
   /// Represents a storage that stores the documents on Microsoft Sharepoint or OneDrive
   /// through the Microsoft Graph REST API
   /// </summary>
   internal partial class OAuthOperations : StorageBase, IStorage
   {
      /// <summary>
      /// The parameters for this connection
      /// </summary>
      private readonly ConnectionContext _params;

      /// <summary>
      /// Download event
      /// </summary>
      private readonly HttpResponseHandler _download_event = null;

      /// <summary>
      /// Clients, used to handle upload and download operations
      /// </summary>
      private HttpRequestProcessor oper = null;
      /// <summary>
      /// Used to identify if the user is working in custom drive or not.
      /// </summary>
      private bool customDrive = false;

      //*******************************************
      /// <summary>
      /// Constructor for the <see cref="OAuthOperations"/> class 
      /// </summary>
      /// <param name="a_params">The parameters for this connection</param>
      /// <param name="a_download_event">The download event associated with this storage</param>
      public OAuthOperations(
         ConnectionContext a_params,
         HttpResponseHandler a_download_event)
      {
         this._params = a_params; 
         this._download_event = a_download_event;

         if(_params != null)
         {
             StringUtil2.EB(_params.GetItem(),
               new String[] { "/json/error/message" },
               new String[] { "/json/error/code" });

             this.customDrive = StringUtil2.kd((String)ProviderUtilities.GetStoredValue(_params.GetConnection().gH(), "SharepointBaseUrlPointsToCustomDrive"), false);
         }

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
          HttpRequestSettings httpparams = new HttpRequestSettings(this._params.GetItem(), this._params.GetLogger());
          this.oper = new HttpRequestProcessor(httpparams);

          // set authorization header with Bearer token value  
          httpparams.SetAuthorization("Bearer " + this._params.GetAttribute("token"));

          // raise the transfer data limit ( allow big files to upload successfully )
          httpparams.SetTransferDataLimitBytes(10000000);

          httpparams.SetContentType("application/");

          String basehosturl = this.getBaseSPResourceURL(auri.GetPath()); //getBaseSPResourceURL because it have the correct site/library
          // file path will be like: https://graph.microsoft.com/drive/root:{parent-path}/{item-name}:/content

          // To simulate the directories, the path is split into the library
          // and the path of the file inside it
          string fileInfo = new PathSplitter(auri.GetPath(), customDrive).Split().GetRelativePath();

          httpparams.SetUrl(basehosturl + getPath(fileInfo) + ":/content");

          // create the steaming HTTP client
          this.oper.B((IOutputStream)_download_event); 

          // upload document
          this.oper.k();
      }

      //*******************************************
      /// <summary>
      /// Gets a list of the documents in the folder with the spcified URI path
      /// </summary>
      /// <param name="auri">The URI path of the folder to get the documents
      /// from</param>
      public FilteredNodeList nwz(StorageItem auri)
      {
          return this.list(auri.GetPath());
      }

      /// <summary>
      /// Cancels a current operation on this storage
      /// </summary>
      public void nwU()
      {
         if (_download_event != null)
            this._download_event.fireCancel(); 

         if (oper != null)
            this.oper.j();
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
              HttpRequestSettings httpparams = new HttpRequestSettings(this._params.GetItem(),
              this._params.GetLogger());

              // set authorization header with Bearer token value 
              httpparams.SetAuthorization("Bearer " + this._params.GetAttribute("token")); 

              string basehosturl = getBaseSPResourceURL(auri.GetPath()); //getBaseSPResourceURL because it have the correct site/library

              // To simulate the directories, the path is split into the library
              // and the path of the file inside it
              string fileInfo = new PathSplitter(auri.GetPath(), customDrive).Split().GetRelativePath(); 

              httpparams.SetUrl(basehosturl + getPath(fileInfo));

              this.oper = new HttpRequestProcessor(httpparams);
                  
              this.oper.E(); 

              return UriParser.IsSuccessStatus(this.oper.ka()); 
          } 
          catch (Exception ex) 
          { 
              UriParser.LogError(this._params.GetLogger(), ex); 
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
      public void he(StorageItem adest, BinaryValue a_src_doc)
      {
          throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage."); 
      }
      
      //*******************************************
      /// <summary>
      /// Closes this storage, performs any cleanup needed
      /// </summary>
      public void On()
      {
         if (_download_event != null) 
            this._download_event.GetCapturedHeaders();

         if (this.oper != null) 
            this.oper.Y();
      }
      #endregion

      #region /* Utility methods */

      //*******************************************
      /// <summary> 
      /// Get a list of the documents in the given folder
      /// </summary> 
      /// <param name="afolder">The URI path of the folder to get the list of documents from
      /// </param>
      /// <returns> A document list object contining the documents found </returns> 
      public FilteredNodeList list(String afolder)
      { 
          //getBaseSPResourceURL because it have the correct site/library
          TextBuilder2 url_builder = new TextBuilder2().nwd(getBaseSPResourceURL(afolder));

          string relative_path = new PathSplitter(afolder, customDrive).Split().GetRelativePath();

          if (!StringUtil2.Tk(relative_path) && !isRootSimulated(relative_path))
          {
              url_builder.nwd(getPath(relative_path)).nwd(":/children");
          }
          else
          {
              url_builder.nwd("root/children");
          }

          // add documents and subfolders to list
          RestCallback callback = new RestCallback(afolder, _params);

          var next = url_builder.ToString();

          while (!StringUtil2.Tk(next))
          {
              next = requestItems(next, "/json/value", callback);
          }

          return callback.getDocuments();
      }

      //*******************************************
      /// <summary>
      ///  Checks if the root is simulated or no
      /// </summary>
      /// <param name="path"> The current path </param>
      private Boolean isRootSimulated(String path)
      {
          String[] path_components = StringUtil2.i(path, true, "/", true);
          return path_components.Length == 1 && StringUtil2.kC(path_components[0], "Documents");
      }


      //*******************************************
      /// <summary> 
      /// Builds the Graph item path ("root:/...") of the given relative path
      /// </summary> 
      private String getPath(string afolder)
      {
          var path_builder = new TextBuilder2().nwd("root:");
          string[] dirs = StringUtil2.LN(afolder.ToLower(), "/");
          for (int i = 0; i < dirs.Length; i++)
          {
             if (!StringUtil2.Tk(dirs[i]))
             {
                 //ignore "documents" at the start of the path
                 if (i != 0 || !dirs[0].Equals("documents"))
                 {
                     path_builder.nwd("/").nwd(StringUtil2.TY(dirs[i]));
                 }
             }
          }

          return path_builder.ToString();
      }

      //*******************************************
      /// <summary> 
      /// Builds the string used as base to the resource
      /// and discover the disk ID (if a Library (Custom Drive) is in use)
      /// </summary> 
      /// <param name="path">The path that the user provided</param>
      /// <returns>
      /// The base URI path to the location of the files/folders
      /// </returns> 
      private String getBaseSPResourceURL(string path)
      {
          StateStore conn_ctx = this._params.GetConnection().gH();

          //Use the Base SP resource URL already calculated in the connection ctx.
          var base_sp_resource_url_cached = (String)PipelineHelpers.g(conn_ctx, "base_sp_resource_url");

          if(!StringUtil2.Tk(base_sp_resource_url_cached))
          {
            return base_sp_resource_url_cached;
          }

          lock(conn_ctx)
          {
              //Do a second check, maybe this parameter was calculated when the lock is released.
              base_sp_resource_url_cached = (String)PipelineHelpers.H(this._params.GetContext(), "base_sp_resource_url");

              if(!StringUtil2.Tk(base_sp_resource_url_cached))
              {
                return base_sp_resource_url_cached;
              }
        
              string url = this._params.GetAttribute("StorageBaseURL");
              string base_sp_resource_url;

              //If StorageBaseURL is empty then user wants to access their personal OneDrive.
              //https://graph.microsoft.com/v1.0/drive/root:/dir
              if (!StringUtil2.Tk(url))
              {
                 string url_format = "https://graph.microsoft.com/v1.0/sites/{0}:/{1}";
                 string site_name = StringUtil2.LE(url, false);
                 string root_context = StringHelper.S(url, url.IndexOf(site_name) + site_name.Length);
                 if (root_context.StartsWith("/")) root_context = StringHelper.S(root_context, 1); //Gets the relative Site path
                    
                 string sp_parentuses_url = StringUtil2.ut(url_format, new string[] { site_name, root_context });

                 SiteIdReceiver site_id_aux = new SiteIdReceiver();
                 requestItems(sp_parentuses_url, "/json/", site_id_aux);
                 if (!StringUtil2.Tk(site_id_aux.GetId()))
                 {
                     base_sp_resource_url = "https://graph.microsoft.com/v1.0/sites/" + site_id_aux.GetId() + "/drives/";
                 }
                 else
                 {
                     throw new MelmeTro.MIRORELException("500", "Internal error. Unable to find Site Id");
                 }

                 DriveIdReceiver custom_drive_id = new DriveIdReceiver(new PathSplitter(path, true).Split().GetLibrary());
                 requestItems(base_sp_resource_url, "/json/value", custom_drive_id);
                 if (!StringUtil2.Tk(custom_drive_id.GetId()))
                 {
                     this.customDrive = true;
                     ProviderUtilities.SetStoredValue(this._params.GetConnection().gH(), "SharepointBaseUrlPointsToCustomDrive", "true");
                     base_sp_resource_url = base_sp_resource_url + custom_drive_id.GetId() + "/";
                 }
                 else
                 {
                     //API for get the Drive ID default
                     base_sp_resource_url = "https://graph.microsoft.com/v1.0/sites/" + site_id_aux.GetId() + "/drive/";
                 }
              }
              else //Here we will handle the personal OneDrive
              {
                 base_sp_resource_url = "https://graph.microsoft.com/v1.0/drive/";
              }

              //cache the BASE SP uri in the rsbcontext.
              PipelineHelpers.S(this._params.GetContext(), "base_sp_resource_url", base_sp_resource_url);
        
              return base_sp_resource_url;
          }
      }

      private String requestItems(String a_resource_uri, string a_resource_items_attr_name, IContextReceiver processor)
      {
          HttpRequestSettings httpparams = new HttpRequestSettings(_params.GetItem(), _params.GetLogger());
          httpparams.SetUrl(a_resource_uri);
          httpparams.SetAuthorization("Bearer " + _params.GetItem().GetAttr("token"));
          httpparams.SetAccept("application/json");
          httpparams.SetContentType("application/json");

          String response = new EventAdapter().c(new HttpRequestProcessor(httpparams), "GET");

          JsonStream req_item = new JsonStream(_params.GetContext());

          req_item.SetPageMarker("/json/[@odata.nextLink]");

          req_item.SetLoadPages(false);
          req_item.SetKeyPrefix(a_resource_items_attr_name);
          req_item.SetItemSink(processor);
          req_item.ParseText(response);

          return req_item.GetPageValue();
      }

      /// <summary>
      /// Gets the connection types served by this storage
      /// </summary>
      /// <returns>The connection types supported by this storage</returns>
      public static ConnectionType[] attrs()
      {
         return new ConnectionType[] { ConnectionType.S_GRAPH }; 
      }

      #endregion


      #region *** Nested classes ***

      /// <summary>
      /// Splits a storage path into the library name and the path inside it
      /// </summary>
      private sealed class PathSplitter
      {
          private readonly bool m_split_library;
          private readonly string m_path;
          private string m_library = "";
          private string m_relative_path = "";
          private char m_separator = '/';

          public PathSplitter(string path, bool split_library)
          {
              m_path = path;
              m_split_library = split_library;
          }

          public string GetLibrary()
          {
              return m_library;
          }

          public string GetRelativePath()
          {
              return m_relative_path;
          }

          public PathSplitter Split()
          {
              if (m_split_library)
              {
                  if (m_path.IndexOf(m_separator) != -1)
                  {
                      m_library = StringHelper.S(m_path, 0, m_path.IndexOf(m_separator));
                      m_relative_path = StringHelper.S(m_path, m_path.IndexOf(m_separator) + 1);
                  }
                  else
                  {
                      m_library = m_path;
                  }
              }
              else
              {
                  m_relative_path = m_path;
              }

              return this;
          }
      }

      private sealed class RestCallback : IContextReceiver
      { 
          private readonly FilteredNodeList m_doc_list;
          private String m_root_folder = "";

          internal RestCallback(String folder, ConnectionContext conn)
          { 
              this.m_doc_list = UriParser.BuildFileFilter(conn);

              if (!StringUtil2.Tk(folder)) 
              {
                 this.m_root_folder = folder;

                 if (!m_root_folder.EndsWith("/"))
                    this.m_root_folder += "/";
              }
          }

          public FilteredNodeList getDocuments() 
          {
              return this.m_doc_list;
          }

          public void SinkContext(MelmeTro.MIRORELContext ctx) 
          {
              var item = ctx.GetOutputItem();

              var fname = item.GetAttr("name");
              String fpath = this.m_root_folder + fname;
              var is_file = StringUtil2.Tk(item.GetAttr("folder.childCount"));
              long modtime = !StringUtil2.Tk(item.GetAttr("lastmodifieddatetime")) ?
                    DateParser.F(item.GetAttr("lastmodifieddatetime")).Ey() :
                    -1L;

              long created = !StringUtil2.Tk(item.GetAttr("createdDateTime")) ?
                   DateParser.F(item.GetAttr("createdDateTime")).Ey() :
                   -1L;

              this.m_doc_list.Add(new StorageItem(ConnectionType.S_GRAPH, fpath, fname, is_file, modtime, created));
          }
      } 

      /// <summary>
      /// Captures the id of the site
      /// </summary>
      private sealed class SiteIdReceiver : IContextReceiver
      {
          private string updated_id; 
 
          public string GetId() 
          { 
              return updated_id; 
          } 
 
          public void SinkContext(MIRORELContext a) 
          {
              updated_id = a.GetOutputItem().GetAttr("id");
          }
      }

      /// <summary> 
      /// Captures the id of the drive whose name matches the library name
      /// </summary> 
      private sealed class DriveIdReceiver : IContextReceiver
      {
          private string id;
          private readonly string lib_path_name;

          public DriveIdReceiver(string path)
          {
             lib_path_name = path;
          } 
 
          public string GetId() 
          { 
              return id; 
          } 
 
          public void SinkContext(MIRORELContext ctx)
          {
              if(StringUtil2.kC(ctx.GetOutputItem().GetAttr("name"), lib_path_name))
                this.id = ctx.GetOutputItem().GetAttr("id"); 
          } 
      }

      /// <summary>
      /// Authentication operation for the Microsoft Graph storage
      /// </summary>
      public sealed class GraphAuthOperation : AzureAuthOperation
      {
         public override void Exec(MelmeTro.MIRORELContext ctx)
         {
            MelmeTro.MIRORELItem item = ctx.CreateItem();
            StringUtil2.Ji(ctx.GetInputItem(), item, false);
            this.ExecuteAuth(ctx, new GraphAuthSettings(item));
         }
      }

      //*******************************************
      /// <summary>
      /// OAuth grant operation for the Microsoft Graph storage
      /// </summary>
      public sealed class GraphGrantOperation : OAuthGrantOperation
      {
         public override void Exec(MelmeTro.MIRORELContext ctx)
         {
            MelmeTro.MIRORELItem item = ctx.CreateItem();
            StringUtil2.Ji(ctx.GetInputItem(), item, false);
            this.ExecuteWithAuth(ctx, new GraphAuthSettings(item));
         }
      }

      private sealed class GraphAuthSettings : AzureAuthBase
      {
          private readonly MelmeTro.MIRORELItem m_exec_rfc_item;

          public GraphAuthSettings(MelmeTro.MIRORELItem item)
          {
              this.m_exec_rfc_item = item;
          }

          public override MelmeTro.MIRORELItem BuildItem(MelmeTro.MIRORELContext ctx)
          {
              MelmeTro.MIRORELItem item = this.BuildConfiguredItem(ctx, m_exec_rfc_item);
              item.SetAttr("UseEvdeFenCallback", "true");
              return item;
          }

          //Informs the connector with which server must connect
          public override string GetResource()
          {
              return "https://graph.microsoft.com/";
          }

          public override string GetRedirectUrl()
          {
              return "w4ser4Iv0so8ij2rLG8UnhkIgTMLpwK0g3la2xtykUlMVhzsCuYzjuUIlkkOi3eh";
          }

          public override string GetAuthorizationEndpoint()
          {
              return "6XlSg7Vb5EOUp09GxgMLF/LArIpXHF+M4sRCU07HqK6qMRfVsG9X5tunq0uPofjU";
          }
      }
      #endregion

   }
}
