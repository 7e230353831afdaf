using System;
using System.IO;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
   /// <summary>
   /// Receives the events of an HTTP transfer.
   /// </summary>
   /// The response body is written to the local file when one is set, otherwise
   /// it is passed to the configured converters. The status code, the content
   /// type and the first error of the response are recorded.
   internal partial class HttpResponseHandler : CallbackSinkBase, ICharWriter
   {
      /// <summary>
      /// Receives the decoded characters of the response
      /// </summary>
      private readonly ITextWriter m_resp_conv;
      /// <summary>
      /// Receives the raw bytes of the response
      /// </summary>
      private readonly IStreamWriter m_resp_header;
      /// <summary>
      /// Output stream to write the files
      /// </summary>
      private IDataStream m_local_file; 
      /// <summary>
      /// Cancellation for this storage
      /// </summary>
      private readonly MelmeTro.MIRORELCancellation m_cancel_id;
      /// <summary>
      /// The storage to cancel when cancellation is requested
      /// </summary>
      private StorageBase m_parent;
      /// <summary>
      /// Logger for the contents of the response stream
      /// </summary>
      private readonly ILogger m_logger;
      /// <summary>
      /// Verbosity level
      /// </summary>
      private readonly int m_verbosity; 
      /// <summary>
      /// Number of response bytes logged so far
      /// </summary>
      private int m_logged;
      /// <summary>
      /// Filename to log the traffic of the request
      /// </summary>
      private string m_trafficfile; 
      /// <summary>
      /// List of user options
      /// </summary>
      private readonly ItemList<string> m_options;
      /// <summary>
      /// Number of times to try the authentication
      /// </summary>
      private int m_attempt = 0;
      /// <summary>
      /// The authentication scheme of the connection
      /// </summary>
      private readonly AuthMode authType;
      private DataEncoder2 m_data_events;
      private bool m_do_trigger_transfer;
      /// <summary>
      /// If the encoding is not passed, what is the encoding?
      /// </summary>
      private readonly string m_encoding;
      private readonly bool m_no_charset_detect;
      /// <summary>
      /// The SSL certificate setting used to validate the server
      /// </summary>
      private string m_ssl_cert;
      private StreamDecoder m_char_reader;
      /// <summary>
      /// Gets set on headers received
      /// </summary>
      private int m_status_code;
      /// <summary>
      /// Holds the value of the Content-Type header
      /// </summary>
      private String m_content_type;
      /// <summary>
      /// Track total number of bytes transferred
      /// </summary>
      private long m_total;
      private long m_body_bytes;
      private readonly ConnectionContext m_conn;
      protected internal bool m_is_cancelled;
      /// <summary>
      /// The first error raised while processing the response
      /// </summary>
      public System.Exception PendingException;
      /// <summary>
      /// Use transfer events
      /// </summary>
      private bool m_use_events = true;
      private readonly ByteBuffer2 m_body_content = new ByteBuffer2();
      private bool m_close_on_complete = true;

      public HttpResponseHandler(ConnectionContext conn)
      {
         m_conn = conn;
         
         this.m_verbosity = StringUtil2.kW(conn.GetAttribute("Verbosity"), 0);
         m_local_file = conn.GetOutputStream();
         m_encoding = conn.GetCharset();
         m_no_charset_detect = conn.IsOverrideCharset();
         m_options = ConnectionSettings2.GetSensitiveParams(conn);
         authType = getAuthenticationType(conn.GetAttribute(""));

         try
         {
            m_ssl_cert = StringUtil2.kq(conn.GetAttribute("SSLServerCert"), conn.GetAttribute("SSLCert"));
            m_trafficfile = conn.GetAttribute("Logfile");
         }
         catch(MelmeTro.MIRORELException)
         {
            m_ssl_cert = ""; m_trafficfile = "";
         }

         m_resp_conv = conn.GetCache();
         m_resp_header = conn.GetBuffer();
         m_logger = conn.GetLogger(); 
         m_cancel_id = conn.GetCancellation();
      }
      
      /// <summary>
      /// Called after the file has been received
      /// </summary>
      public virtual void GetCapturedHeaders()
      {
         this.fireClosed(false);
      }

      /// <summary>
      /// Called when cancellation is requested by the connector
      /// </summary>
      public virtual void fireCancel()
      {
         this.fireClosed(true);
      }

      private void fireClosed(bool abort)
      {
         if (!m_is_cancelled && null == m_local_file)
         {
            m_is_cancelled = true;
            
            try
            {
               if (m_char_reader != null)
                  m_char_reader.Flush(abort);
            }
            catch(System.Exception)
            {
            }
            
            try
            {
               if(m_resp_conv != null)
                  m_resp_conv.CloseText();
            }
            catch(System.Exception)
            {
            }
            
            try
            {
               if(m_resp_header != null)
                  m_resp_header.CloseStream();
            }
            catch(System.Exception)
            {
            }
         }
      }

      /// <summary>
      /// Adds the bytes of the previous body to the total count.
      /// </summary>
      public override void OnIndexText(int code, string msg, string desc)
      {
         CleanUpBytes();
      }

      /// <summary>
      /// For each chunk detected get it processed.
      /// </summary>
      public override void OnBinaryBlockRecord(int id, string storage, string file, long position, int chars_transferred, byte[] data, bool[] cancel)
      {
         ProcessChunk(id, position, chars_transferred, data, 0, data.Length);
      }

      /// <summary> 
      /// Processes a chunk of the response body: logs it and writes it to the 
      /// local file or passes it to the converters. 
      /// </summary> 
      public virtual void ProcessChunk(int id, long a, int b, byte[] src, int src_off, int c)
      {
         if (m_use_events && !m_is_cancelled)
         {
            if(m_cancel_id != null && m_cancel_id.IsCancelled())
            {
                m_parent.nwU(); 
                return;
            }

            if (1 == id)
            {
               log_response(src, src_off, c);
               
               if(PendingException == null)
               {
                  if (m_local_file != null)
                  {
                     m_body_bytes = a;

                     WriteToLocalFile(src, src_off, c);
                     return;
                  }

                  if(m_resp_conv != null || m_resp_header != null)
                  {
                     m_body_bytes = a;

                     if (m_do_trigger_transfer)
                     {
                        trigger_OnTransfer(src, src_off, c);
                        return;
                     }

                     ProcessRawData(src, src_off, c);    
                  }
               }
            }
         }
      }

      /// <summary>
      /// Get file completion events
      /// </summary>
      public override void OnCodedPair(int code, string desc, string file)
      {
         CleanUpBytes(); 
         if(m_use_events && m_close_on_complete && code == 1)
         {
            GetCapturedHeaders();
         }
      }

      /// <summary>
      /// Receives the HTTP status code of the response.
      /// </summary>
      public override void OnTextIndexText(string code, int value, string desc) 
      {
          m_status_code = value; 

          if(value == 401)
          {
             m_attempt++;

             if(this.authType == AuthMode.EAI_DIGEST)
             {
                 m_use_events = m_attempt > 1;
             }
             else if(this.authType == AuthMode.EAI_NTLM || this.authType == AuthMode.EAI_NEGOTIATE)
             {
                 m_use_events = m_attempt > 2;
             }
             else
             {
                 m_use_events = true;
             }
          }
          else 
          {
              FilterCondition ex = ErrorHelpers.determineHttpError(value); 

              if(ex != null)
              {
                  PendingException = ex;
              }

              m_use_events = true;
          } 
      }
    
      /// <summary>
      ///  HTTP header received, the charset of the Content-Type selects the decoder
      /// </summary>
      public override void OnPair(String code, string value)
      {
          try
          {
              if (StringUtil2.kC(code, "Content-Type") && !m_no_charset_detect)
              { 
                  m_content_type = value;

                  int iIndex = value.IndexOf("charset="); 
                  if (iIndex >= 0) 
                  {
                     iIndex += 8;
                     int iCutIndex = value.IndexOf(';', iIndex);
                     int iCutIndex2 = value.IndexOf(' ', iIndex);
                     
                     String sCharSet;

                     if((iCutIndex > 0 && 
                      (iCutIndex2 < 0 || iCutIndex < iCutIndex2)))
                     {
                         sCharSet =  StringHelper.S(value, iIndex, iCutIndex);

                     }
                     else if(iCutIndex2 > 0) 
                     {
                         sCharSet = StringHelper.S(value, iIndex, iCutIndex2);
                     }
                     else
                     { 
                         sCharSet = StringHelper.S(value, iIndex).Trim();
                     }

                     m_char_reader = new StreamDecoder(sCharSet, this);
                  }
              }
          }
          catch (Exception)
          {
              m_char_reader = null;
          }
      }     

      /// <summary> 
      /// Validates the certificate received from the server. 
      /// </summary> 
      public override void ScheduleBlock(byte[] cert_val, string encoding, String a_serverThumbPrint, string exmessage, bool[] a_IsAccepted)
      {
          if (!a_IsAccepted[0])
          {
              try 
              {
                  // check ssl cert to confirm server unless overridden 
                  a_IsAccepted[0] = CertificateValidator.ValidateWithConfig(m_ssl_cert, m_logger, cert_val, false);
              }
              catch(MelmeTro.MIRORELException)
              {  
              }
          }      
      }

      /// <summary> 
      /// SSL Negotiation catcher 
      /// </summary> 
      public override void ScheduleNote(int a_code, String a_desc)
      {
          ConnectionSettings2.LogMessage(m_logger, a_code, a_desc);
      }

      /// <summary> 
      /// Listen to request headers 
      /// </summary> 
      public override void OnCodeTriple(int a_code, String a_name, String a_value)
      {
          ConnectionSettings2.LogRequest(m_conn, m_options, m_logger, a_code, a_name, a_value);
      }

      /// <summary> 
      /// Received chars from the response, store them also to the 
      /// external conversor if any was defined. 
      /// </summary>
      /// <param name="data"> 
      /// The data read in
      /// </param> 
      /// <param name="index"> 
      /// The index of the buffer to read from
      /// </param>      
      /// <param name="amount"> 
      /// How many chars to read 
      /// </param>
      public void WriteChars(char[] data, int index, int amount)
      { 
          if(m_use_events && m_is_cancelled == false)
          {
             m_resp_conv.WriteCharRange(data, index, amount);
             
             this.CaptureBodyText(data);
          }       
      }

      //keeps the start of the response text, up to 1024 bytes
      public void CaptureBodyText(char[] _chars) 
      { 
          if(m_body_content.GetLength() < 1024)
          { 
              try
              {
                  byte[] shot = StringUtil2.wk(new String(_chars));
                  m_body_content.AppendRange(shot, 0, shot.Length);
              }
              catch(MelmeTro.MIRORELException)
              {
              }
          }
      }

      /// <summary>
      /// Download event, raw input
      /// </summary>
      public override void OnBinaryPayload(byte[] data)
      {
         ProcessRawData(data, 0, data.Length);
      }

      /// <summary> 
      /// Download event, raw input 
      /// </summary> 
      /// The buffer that was read from 
      /// The index to read from 
      /// how many bytes to read 
      public void ProcessRawData(byte[] buffer, int index, int amount) 
      { 
          if(m_resp_header != null)
          {
              try 
              { 
                  m_resp_header.WriteStreamRange(buffer, index, amount); 
              }
              catch(System.Exception ex) 
              { 
                  this.fireException(ex); 
              } 
          }

          if(m_resp_conv != null)
          {
              _trigger_OnData(buffer, index, amount);
          }
      }

      public void WriteToLocalFile(byte[] buffer, int index, int amount) 
      { 
          try
          { 
              if (m_local_file != null)
              { 
                  m_local_file.Km(buffer, index, amount); 
              }
          }
          catch (System.IO.IOException e) 
          { 
              PendingException = e;
          } 
      }

      /// <summary>
      /// Logs the response data that is being received.
      /// </summary>
      /// The data read in
      /// The index of the buffer to read from
      /// How many chars to read
      private void log_response(byte[] buff, int idx, int len)
      {
         if (m_logged < 2097152 && m_logger != null && m_verbosity >= 3)
         {
            m_logger.Log(3, "", "Current buffer data:");
            m_logger.Log(3, "", buff, idx, len);
            m_logged += buff.Length;
         }
      }

      private void trigger_OnTransfer(byte[] src, int src_off, int len)
      {
          if(m_data_events == null)
          {
              m_data_events = new DataEncoder2((IEncoderListener)this);
              m_data_events.SetBlockSize(2);
          }

          m_data_events.WriteBytes(src, src_off, len);
          m_data_events.Flush();
      }

      private void _trigger_OnData(byte[] src, int src_off, int len)
      {
          var new_len = len;
          if (m_char_reader == null) 
          {
              //Will try to capture the encoding and skip
              //the bytes that preceded it
              int[] info = extractEncoding(src, src_off, new_len); 
              
              src_off = info[0];
              new_len = info[1];
          }

          try
          {
              m_char_reader.Decode(src, src_off, new_len);
          }
          catch(System.Exception ex)
          {
              this.fireException(ex);
          }
       }

      /// <summary> 
      /// Creates the decoder for the response, detecting the encoding when allowed. 
      /// </summary> 
      private int[] extractEncoding(byte[] src, int src_off, int len)
      { 
          string sHttp;
         
          if (m_no_charset_detect) 
          { 
              m_char_reader = new StreamDecoder(m_encoding, this); 
              return new int[] { src_off, len };
          } 
          else 
          { 
              bool[] bFound = new bool[1];
              int[] start_at = new int[1];
               
              sHttp = DecodeBytes(src, m_encoding, bFound, start_at); 
              
              if (bFound[0]) 
              { 
                  len = len - start_at[0];
                  src_off = start_at[0];
              }
              m_char_reader = new StreamDecoder(sHttp, this); 
          } 
          
          return new int[] { src_off, len };
      } 

      /// <summary> 
      /// Attempts to retrieve an encoding other than the provided one 
      /// from the response. If not found, returns the provided encoding. 
      /// </summary> 
      protected internal virtual String DecodeBytes(byte[] src, String encoding, bool[] found, int[] start_at) 
      {
          var result = StringUtil2.Jx(src, found, start_at); 

          if(found[0])
          {
              return result;
          }

          return encoding; 
      } 

      public long GetHeaders() 
      { 
          return this.m_body_bytes; 
      } 

      public int getStatusCode() 
      { 
          return this.m_status_code; 
      }

      public String getContentType() 
      { 
          return this.m_content_type; 
      }

      public ByteBuffer2 getBodyContent() 
      { 
          return this.m_body_content; 
      }

      public IDataStream GetCookieValues()
      {
          return m_local_file;
      }
      public void setLocalDisk(IDataStream _disk)
      {
          m_local_file = _disk;
      }

      public void setParent(StorageBase obj)
      {
          m_parent = obj; 
      }

      public void setTrigger(bool value)
      {
        m_do_trigger_transfer = value;
      }

      public void setCloseOnComplete(bool a)
      {
          m_close_on_complete = a;
      }

      public void fireException(System.Exception ex)
      {
          if (PendingException == null)
            PendingException = ex;
      }

      public long CleanUpBytes()
      {
          m_total += m_body_bytes;
          m_body_bytes = 0;
          return m_total;
      }

      private AuthMode getAuthenticationType(String type)
      {
          if(!StringUtil2.Tk(type))
          {
               if(StringUtil2.kC(type, "None"))
               {
                  return  AuthMode.EAI_NONE;
               }
               else if(StringUtil2.kC(type, "Basic"))
               {
                  return AuthMode.EAI_HTTP;
               }     
               else if(StringUtil2.kC(type, "Digest"))
               {
                  return AuthMode.EAI_DIGEST;
               }
               else if(StringUtil2.kC(type, "NTLM"))
               {
                  return AuthMode.EAI_NTLM;
               }
               else if(StringUtil2.kC(type, "Negotiate"))
               {
                  return AuthMode.EAI_NEGOTIATE;
               }
          }

          return AuthMode.EAI_SP_ONLINE;
      }
   }
}
