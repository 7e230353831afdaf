using System;

namespace OAuthClient
{ 
   /// <summary>
   /// Represents a document, or blob object
   /// </summary>
   internal partial class StorageItem : ICloneable
   {   
      /// <summary>
      /// The connection type of the storage holding this document
      /// </summary>
      private readonly ConnectionType m_doc_format; 
      private String m_path;
      /// <summary>
      /// The name of the document, the last element in the path when
      /// no name is given
      /// </summary>
      private readonly String m_name;
      private readonly long m_modified;
      private readonly long m_created;
      /// <summary>
      /// Used to indicate if this document object is a file, or a directory.
      /// </summary>
      private EntryKind m_kind;
      /// <summary>
      /// True when the storage uses the platform path separator
      /// </summary>
      private readonly bool m_is_local;
      /// <summary>
      /// Holds any additional meta data that needs to be returned with the
      /// document.
      /// </summary>
      private readonly HeaderCollection m_meta_data = new HeaderCollection();

      /// <summary>
      /// Creates a document of unknown kind at the given path
      /// </summary>
      public StorageItem(ConnectionType doc_type, String path) : this(doc_type, path, null, EntryKind.UNKNOWN, -1, -1, null)
      {
      }

      /// <summary> 
      /// Creates a document of unknown kind at the given path, with meta data
      /// </summary> 
      public StorageItem(ConnectionType doc_type, String path, HeaderCollection meta) : this(doc_type, path, null, EntryKind.UNKNOWN, -1, -1, meta)
      {
      }

      /// <summary>
      /// ctor, for a file or a directory
      /// </summary>
      public StorageItem(ConnectionType doc_type, String path, String name, bool is_file) : this(doc_type, path , name, is_file ? EntryKind.FILE : EntryKind.DIR, -1, -1, null)
      {
      }

      /// <summary>
      /// ctor, for a file or a directory
      /// </summary>
      public StorageItem(ConnectionType doc_type, String path, String name, bool is_file, long modified) : this(doc_type, path, name, is_file ? EntryKind.FILE : EntryKind.DIR, modified, -1, null)
      {
      }

      /// <summary>
      /// ctor, for a file or a directory
      /// </summary>
      public StorageItem(ConnectionType doc_type, String path, String name, bool is_file, long modified, long created) : this(doc_type, path, name, is_file ? EntryKind.FILE : EntryKind.DIR, modified, created, null)
      {
      }

      /// <summary>
      /// ctor.
      /// </summary> 
      public StorageItem(ConnectionType doc_type, String a_path, String name, EntryKind kind, long modified, long created, HeaderCollection meta)
      {
         m_doc_format = doc_type;
         m_path = a_path;                  
         m_is_local = (doc_type == ConnectionType.S_NFS2);

         if (StringUtil2.Tk(name))
         {
            String[] paths = StringUtil2.i(a_path, true, this.getSeparator(), true);

            if (paths.Length == 0)
               m_name = "";
            else 
               m_name = paths[paths.Length - 1];
         }
         else
         {
            m_name = name;
         }

         m_kind = kind;
         m_modified = modified;
         m_created = created;
         
         if (meta != null)
         {
             AttributeEnumerator enumeration = StringUtil2.jd(meta);
             while(enumeration.nwb())
             {
                 string k = (String)enumeration.nwm();
                 String v = (String)meta.k(k);

                 this.SetMetaData(k, v);
             }
         }  
      }

      public String GetName()
      {
         return m_name; 
      }

      public String GetPath()
      {
         return m_path; 
      }

      private String getSeparator()
      {
         if (!this.m_is_local)
            return "/";

         return PathSeparatorHolder.q();
      }

      public long GetModified()
      {
         return m_modified; 
      }

      public long GetCreated()
      {
         return m_created;
      }

      //always a string value
      public void SetMetaData(String key, String value)
      {
         this.SetMetaData(key, value, true);
      }

      //always a string value
      public void SetMetaData(String key, String value, bool lowercase)
      {
         m_meta_data.t(lowercase ? 
               StringUtil2.nY(key) : key, 
               value);
      }

      public String GetMetaData(String key)
      {
         return (String)m_meta_data.k(key.ToLower());
      }

      public HeaderCollection GetMetaDataMap()
      {
         return m_meta_data;
      }
       
      /// <returns>True if this Document object represents a file, false otherwise</returns>
      public bool IsFile()
      {
         return EntryKind.FILE == m_kind;
      }

      /// <returns>True if this Document object represents a directory, false otherwise</returns>
      public bool IsDirectory()
      {
         return EntryKind.DIR == m_kind;
      }

      public void SetKind(EntryKind type)
      {
         m_kind = type;
      }

      public void SetPath(String s)
      {
         m_path = s;
      }

      public ConnectionType GetConnectionType()
      {
         return m_doc_format;
      }
      
      public Object Clone()
      {
         return this.MemberwiseClone();
      }

      public override bool Equals(Object o)
      {
         return (this.GetPath().Equals(((StorageItem)o).GetPath()) && this.GetName().Equals(((StorageItem)o).GetName()) && this.m_kind == ((StorageItem)o).m_kind);
      }
   }
}
