/*
 * Turns exceptions raised around an HTTP transfer into FilterCondition or MIRORELException errors.
 * process_errors first lets eval_abnormal_and_throw build an HTTP error from what
 * HttpResponseHandler recorded: the status code, the content type and the captured start of the
 * body. A FilterCondition is thrown as is, and anything else goes to handleMDException, which ends
 * in a throw on every path, so process_errors never returns normally. The two
 * generateHTTPException overloads have different roles: one maps exception text to a fixed set of
 * status codes, and the other builds the ErrorHandler that reads responses.
 */
using System;
using MelmeTro;

namespace OAuthClient 
{ 
   /// <summary>
   /// Utility functions for dealing with common operations/exception handling. 
   /// </summary>
   internal sealed partial class ErrorHelpers
   {
      /// <summary> 
      /// Converts the exception into an HTTP error when the response allows it 
      /// and throws it, otherwise throws the handled exception
      /// </summary> 
      internal static void process_errors(System.Exception ex, ConnectionContext param, HttpResponseHandler download_event)
      {
        System.Exception result = ex;

        if (!(result is FilterCondition))
        {
            result = eval_abnormal_and_throw(result, param.GetItem(), 
                                      download_event.getStatusCode(), 
                                      download_event.getContentType(), 
                                      download_event.getBodyContent().ToArray());
        }

        if(result is FilterCondition)
        {
            throw (FilterCondition)result;
        }

        handleMDException(result, param.GetUri());
      }

      //*******************************************
      /// <summary> 
      /// Gets the exception for the given HTTP status code 
      /// </summary> 
      /// <returns> The exception, or null if none applies </returns>
      internal static FilterCondition determineHttpError(int a_codigo)
      {
          // The ErrorHandler is built with no item and an empty message, so only the status code
          // drives the result. Any exception while building or querying it also yields null.
          try
          {
              return generateHTTPException(null, null).a(a_codigo);
          }
          catch(System.Exception)
          {
              return null;
          }
      }

      /// <summary>
      /// The content type arrives in status_line and the captured body bytes in http_headers.
      /// Nothing escapes: on any internal failure the empty catch falls through and the original
      /// exception is returned unchanged.
      /// </summary>
      private static System.Exception eval_abnormal_and_throw(System.Exception action_exception, MelmeTro.MIRORELItem conn, int reply_code, string status_line, byte[] http_headers)
      {
        try
        {
            string err_details = StringUtil2.wZ(action_exception);

            FilterCondition http_exception;
            ErrorHandler params_to_http_exception = generateHTTPException(conn, status_line);
            params_to_http_exception.k(reply_code);
            http_exception = params_to_http_exception.j(http_headers);

            //Will be empty if not defined in the status line http.
            string err_msg = StringUtil2.kq(params_to_http_exception.F(), "");
            string err_code = params_to_http_exception.M();

            if (http_exception != null)
            {
                // When Tk accepts the HTTP exception's own text, it is not returned directly. A
                // new FilterCondition carrying err_code and err_msg copies the rest of its state
                // instead.
                if (!StringUtil2.Tk(StringUtil2.wZ(http_exception)))
                    return http_exception;

                FilterCondition http_http_exception = new FilterCondition(err_code, err_msg);
                http_http_exception.CopyFrom(http_exception);

                return http_http_exception;
            }

            if (!StringUtil2.Tk(err_msg) && !StringUtil2.En(err_details, err_msg, true))
            {
                // Example: with err_details "Read failed" and err_msg "Not Found", if En(err_msg,
                // err_details, true) is false and Tk rejects err_details, the message becomes
                // "Read failed Not Found"; if that En call is true, it is just "Not Found".
                string new_msg = StringUtil2.En(err_msg, err_details, true) ? err_msg : ((StringUtil2.Tk(err_details) ? "" : err_details + " ") + err_msg);
                return new MIRORELException(err_code, new_msg);
            }
        }
        catch (System.Exception)
        {
        }

        return action_exception;
      }

      //*******************************************
      /// <summary> 
      /// Checks for known error scenarios and converts them
      /// to MIRORELException 
      /// </summary> 
      private static void handleMDException(System.Exception ex, string msg) 
      { 
         string[] valid_messages = new string[]{ "Cannot conclude ssl handshake", "Socket is closed" }; 
         ErrorFormatter.H(ex, null, msg, 500, "ERROR", true, valid_messages);
         
         // The text match runs after the formatter, so an exception whose text names one of the
         // listed status codes leaves as a FilterCondition rather than being rewrapped below.
         FilterCondition http_ex = generateHTTPException(ex);

         if (http_ex != null)
         {
            throw http_ex;
         }

         //Rethrowing generic exceptions, which will enter the provider's 
         //error handling later.
         if(ex is MIRORELException)
         {
             MIRORELException r_ex = (MIRORELException)ex;
             throw new MIRORELException(r_ex.GetCode(), r_ex.GetDetails(), r_ex);
         } 
         else 
         {
             throw new TimeParseException(ex);
         }
      }

      private static FilterCondition generateHTTPException(System.Exception ex)
      {
         // The patterns are tried in order, and the first one En accepts wins. The code is the
         // literal status text and the message is the whole exception text; for example, a match
         // on the 503 pattern gives code "503".
         string err_details = StringUtil2.wZ(ex);

         if (StringUtil2.En(err_details, "HTTP protocol error. 429", true))
            return new FilterCondition("429", err_details);

         if (StringUtil2.En(err_details, "HTTP protocol error. 502", true))
            return new FilterCondition("502", err_details);

         if (StringUtil2.En(err_details, "HTTP protocol error. 503", true))
            return new FilterCondition("503", err_details);

         if (StringUtil2.En(err_details, "HTTP protocol error. 504", true))
            return new FilterCondition("504", err_details);

         if (StringUtil2.En(err_details, "HTTP protocol error. 524", true))
            return new FilterCondition("524", err_details);

         return null;
      }

      //*******************************************
      /// <summary> 
      /// Creates the error handler for the given HTTP item and message
      /// </summary> 
      /// <returns> The error handler </returns>
      private static ErrorHandler generateHTTPException(MIRORELItem conn, String message)
      {
          HttpRequestSettings http_params = new HttpRequestSettings();

          if(conn != null)
              http_params.ConfigureRetry(conn);
          
          return new ErrorHandler(StringUtil2.kq(message, ""), http_params);
      }

      internal static bool isInterruptionException(Exception ex) 
      { 
          // Contains is an ordinal, case-sensitive test on the text nx returns, so only those
          // exact lowercase words match.
          string msg = StringUtil2.nx(StringUtil2.wZ(ex));
          return msg.Contains("interrupted") || msg.Contains("aborted"); 
      }

      /// <summary>
      /// Returns a MIRORELException as is, or else the FilterCondition from the text match
      /// (assignable to MIRORELException). Failing both, it returns code "500" with the exception
      /// text.
      /// </summary>
      internal static MIRORELException coalesce(System.Exception rootcause)
      {
          if (rootcause is MIRORELException)
              return (MIRORELException)rootcause;

          FilterCondition http_ex = generateHTTPException(rootcause);

          if (http_ex != null)
              return http_ex;

          return new MIRORELException("500", StringUtil2.wZ(rootcause));
      }
   }
}
