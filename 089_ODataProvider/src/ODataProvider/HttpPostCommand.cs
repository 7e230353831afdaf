/*
 * Sends a POST, PUT or PATCH request described by the values of an IStreamContext and writes the
 * response back into it. Execute rejects unsupported method and formencoding values and runs
 * HttpOps.ValidateRequest before calling zk. ExecuteCore builds the body from postdata, putdata, a
 * file reference or paramname/paramvalue pairs and picks a content type. It may add an OAuth
 * Authorization header before sending through HttpClient. Finally it records status code, content,
 * certificate details, headers and cookies as outputs.
 */
using System;
using System.Data.Common;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Linq;

namespace ODataProvider
{
    class HttpPostCommand: HttpOperationBase, CommandBase
    {
        /// <summary>
        /// Assembles the self-description from the shared HttpOps schema fragments plus the inputs
        /// specific to this command.
        /// </summary>
        public String GetDescription()
        {
            return "<mirorel:info desc='Post data to a URL using the HTTP post method.'>" + 
                HttpOps.CommonSchema + 
                HttpOps.InputSchema +
                HttpOps.OAuthInputSchema + 
                "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
                "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +        
                HttpOps.CustomHeaderSchema +
                "<input name=url                 desc='The destination URL. It is required. Default is empty'/>" +
                "<input name=postdata            desc='Data to include in the post. Use file:// followed by a file path to post the contents of a file. Default is empty' />" +
                "<input name=contenttype         desc='The content type for the post. Default is application/x-www-form-urlencoded' />" +
                "<input name=formencoding        desc='When encoding paramname# and paramvalue#, the format to use. Valid values are URLENCODED and FORMDATA. Default is URLENCODED' />" +
                "<input name=method              desc='The HTTP Method. Valid values are POST,PUT, and PATCH. Default is POST' />" +
            "</mirorel:info>";
        }

        public void Execute(IStreamContext b)
        {
            // An empty method is allowed here because ExecuteCore picks PUT or POST for it
            // later; any other value must match PUT, PATCH or POST.
            if (!StringUtil.Nm(b.pp("method")) && !StringUtil.TL(b.pp("method"), "PUT") && !StringUtil.TL(b.pp("method"), "PATCH") && !StringUtil.TL(b.pp("method"), "POST"))
            {
                throw new HttpRequestException("method should be set to one of these values: PUT, PATCH, POST");
            }
            // formencoding is optional, but any given value must pass the TL check against
            // URLENCODED or FORMDATA.
            if (!StringUtil.Nm(b.pp("formencoding")) && !StringUtil.TL(b.pp("formencoding"), "URLENCODED") && !StringUtil.TL(b.pp("formencoding"), "FORMDATA"))
            {
                throw new HttpRequestException("formencoding should be set to one of these values: URLENCODED, FORMDATA");
            }
            HttpOps.ValidateRequest(b);
            zk(b);
        }

        protected override void ExecuteCore(IStreamContext b)
        {

            // With no method given, putdata decides: present selects PUT, and anything else POST,
            // so only postdata set means POST.
            string method = b.pp("method");
            if (StringUtil.Nm(method))
            {
                if (!StringUtil.Nm(b.pp("putdata")))
                {
                    method = "PUT";
                }
                else
                {
                    method = "POST";
                }
            }

            if(StringUtil.Tw(method, "POST") && StringUtil.f())
            {
                StringUtil.IT(b, null);
            }

            htw = b;

            DataRow2 originalConn = HttpOps.CreateSettings(b);
            // The result is kept for the catch block below, where it decides whether a redirect
            // response is tolerated instead of rethrown.
            bool requestStreams = HttpOps.DisableThrowingRedirects(originalConn);

            RequestConfig c = HttpOps.CreateRequestContext(b, originalConn);
            MetadataRequest postDataBuffer = new MetadataRequest(c);

            // postdata takes precedence over putdata. Only when both are absent is the body
            // assembled from the paramname/paramvalue pairs, and then only if at least one
            // paramname exists.
            String postData = b.pp("postdata");
            if (StringUtil.Nm(postData))
            {
                postData = b.pp("putdata");
            }
            
            String contentType = b.pp("contenttype");
            String version = b.pp("version");

            StringBuilder formDataParams = new StringBuilder();
            if (StringUtil.Nm(postData))
            {
                if (b.pk("paramname") > 0)
                {
                    int numParams = b.pk("paramname");
                    int valueNumParams = b.pk("paramvalue");

                    // Each name is paired with the value at the same index, so the counts must
                    // match.
                    if (numParams != valueNumParams)
                    {
                        throw new HttpRequestException("Mismatch between the paramname and paramvalue parameters.");
                    }

                    bool formdatafile = StringUtil.TL(b.pp("formencoding"), "FORMDATA");
                    if (formdatafile)
                    {
                        c.SetContentEncoding("MULTIPARTFORMDATA");
                    }

                    for (int i = 0; i < numParams; i++)
                    {
                        String paramname = b.hD("paramname", i);
                        String paramvalue = b.hD("paramvalue", i);
                            
                        if (formdatafile)
                        {
                            if (paramvalue.StartsWith("file:///"))
                            {
                                try
                                {
                                    postDataBuffer.C(paramname, File.ReadAllBytes(paramvalue.Substring("file:///".Length)));

                                }
                                catch (Exception e)
                                {
                                    throw new HttpRequestException("Unable to open the file.");
                                }
                            }
                            else
                            {
                                postDataBuffer.N(paramname, paramvalue);
                            }
                        }
                        else
                        {
                            // URLENCODED joins name=value pairs with '&', so pairs (a,1) and (b,2)
                            // give "a=" + encoded 1 + "&b=" + encoded 2. Names are appended as
                            // given. Values go through StringUtil.NE for OAuth version 1.0 and
                            // StringUtil.Nw otherwise.
                            if (paramvalue.StartsWith("file:///"))
                            {
                                throw new HttpRequestException("file:///filename is only supported for FORMDATA formencoding (URLENCODED,FORMDATA).");
                            }
                            
                            if (i > 0)
                            {
                                formDataParams.Append("&");
                            }

                            formDataParams.Append(paramname);
                            formDataParams.Append("=");

                            if (!StringUtil.Nm(version) && version.Equals("1.0"))
                            {
                                formDataParams.Append(StringUtil.NE(paramvalue));
                            }
                            else
                            {
                                formDataParams.Append(StringUtil.Nw(paramvalue));
                            }
                        }
                    }
                }
            }
            else if (postData.StartsWith("file://"))
            {
                if (StringUtil.Nm(contentType))
                {
                    contentType = GetContentTypeForFile(postData.Substring(7));
                }
                
                formDataParams.Append(postData);
            }
            else
            {
                // The default content type is form-urlencoded for POST and text/html for PUT or
                // PATCH. Only form-urlencoded bodies get the same version-dependent encoding as
                // the pairs above; other types are sent as written.
                if (StringUtil.Nm(contentType))
                {
                    if (StringUtil.Tw(method, "POST"))
                    {
                        contentType = "application/x-www-form-urlencoded";
                    }
                    else
                    {
                        contentType = "text/html";
                    }
                }
                if (contentType.Equals("application/x-www-form-urlencoded"))
                {
                    if (!StringUtil.Nm(version) && version.Equals("1.0"))
                    {
                        formDataParams.Append(StringUtil.NE(postData));
                    }
                    else
                    {
                        formDataParams.Append(StringUtil.Nw(postData));
                    }
                }
                else
                {
                    formDataParams.Append(postData);
                }
            }


            // Only a non-empty text body is handed to postDataBuffer. In FORMDATA mode the parts
            // were already added, so this step is skipped.
            if(formDataParams.Length > 0)
            {
                postDataBuffer.C(formDataParams.ToString());
            }


            // OAuth 1.0 and 2.0 requests get an Authorization header built from the settings, the
            // final method and the request URL. The text body feeds into it only when there is
            // one. This step has to follow body construction and come before the send.
            if (!StringUtil.Nm(version))
            {
                if (version.Equals("1.0") || version.Equals("2.0"))
                {
                    OAuthSettings ad = OAuthSettings.FromSettings(b);
                    ad.ClaimsText(contentType);
                    if (formDataParams.Length > 0)
                    {
                        ad.PostData(postDataBuffer.Z());
                    }
                    c.AddHeader("Authorization", AuthHelper.y(ad, method, c.GetUrl()));
                }
            }

            c.SetContentType(contentType);

            String sContent = "";
            try
            {
                // A ConnectorException is swallowed only when requestStreams is set and
                // postDataBuffer carries a redirect status. sContent then stays "" and the outputs
                // below are still written. postDataBuffer.d runs in every case.
                sContent = new HttpClient().y(postDataBuffer, method);
            }
            catch (ConnectorException e)
            {
                if (!(requestStreams && HttpOps.IsRedirectStatus(postDataBuffer)))
                {
                    throw;
                }
            }
            finally
            {
                postDataBuffer.d();
            }

            b.hz("statuscode", postDataBuffer.E());
            b.hz("rss:guid", HttpOps.EncodeAsciiText(sContent));
            // Certificate issuer and subject are output only when both values are non-empty.
            if (!postDataBuffer.A().Equals("") && !postDataBuffer.m().Equals(""))
            {
                b.hz("ssl:issuer", postDataBuffer.A());
                b.hz("ssl:subject", postDataBuffer.m());
            }

            // Headers and cookies from postDataBuffer go to HttpOps first. The content and a log
            // entry naming the method and URL are written last.
            ArgumentList headers = postDataBuffer.f();
            ArgumentList cookies = postDataBuffer.P();

            HttpOps.AddCookieHeaders(b, headers);
            HttpOps.AddHeaderValues(b, cookies);

            b.hz("content", sContent);
            b.La(method + " to " + b.pp("url"), sContent);
        }

        /// <summary>
        /// Maps the value derived from the path by exact match on .txt, .xml, .jpg/.jpeg, .png and
        /// .json. Any other value gives application/octet-stream.
        /// </summary>
        private static string GetContentTypeForFile(String file)
        {
            string sExt = StringUtil.NU(StringUtil.Tf(StringUtil.Z(file), ""));
            if (sExt.Equals(".txt"))
            {
                return "text/plain";
            }
            else if (sExt.Equals(".xml"))
            {
                return "application/xml";
            }
            else if (sExt.Equals(".jpg") || sExt.Equals(".jpeg"))
            {
                return "image/jpeg";
            }
            else if (sExt.Equals(".png"))
            {
                return "image/png";
            }
            else if (sExt.Equals(".json"))
            {
                return "application/json";
            }
            return "application/octet-stream";
        }
    }
}
