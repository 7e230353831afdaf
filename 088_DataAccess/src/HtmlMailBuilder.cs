/*
 * Turns HTML or plain source into a MIME mail body, keeping an HTML rendering and a derived
 * plain-text rendering side by side. ParseContent reads sourceText or sourceStream and then
 * contentFilePath, sending characters either to the parser (htmlMode) or straight into htmlText.
 * The tag, text and entity handlers below rewrite local image, link and background references as
 * cid: IDs, which they collect in images and links. Send runs Perform(1): it re-parses if the
 * content changed, claims actionState under syncRoot, builds the MIME structure in HasTarget into
 * a temp file or memory stream, runs RunAction(3) and always cleans up.
 */
using DataAccess;
using System;
using System.Globalization;
using System.IO;

using System.Security;
using System.Net.Sockets;

using CultureInfo = System.Globalization.CultureInfo;
using OperationCanceledException = System.OperationCanceledException;

namespace DataAccess
{
	internal partial class HtmlMailBuilder:MailSession,IEdiWriter
	{
		/// <summary>
		/// 0 means idle. Perform sets it to 1 while sending and sets it back to 0 in its finally
		/// block.
		/// </summary>
		private int actionState = 0;
		private bool useTempFile = true; //	By default use temporary file
		private bool overrideFilename = false;
		private bool htmlMode = false; //	Feed content through the HTML parser
		private bool inPreformatted = false; //	Keep track if preformatted section
		private bool inStyle = false; //	Whether "Style" tag has been encountered
		private bool bodyPrepared = false; //	Message body is already built
		private bool skipEmptyPlaintext = false; //	Use html content when there is no plaintext
		private string baseUrl = ""; // HTML source base Url
		private bool convertImgDataToCid = false; // Use CIDs for IMG source data URIs
		private bool removeStyleContent = false; // Skip text inside style sections
		/// <summary>
		/// Created by HasTarget when IsUsingTempFile is true. Perform deletes it and sets it to
		/// null after every send.
		/// </summary>
		protected internal TempFile tempFile;
		private string[] excludeTags = new string[0];
		/// <summary>
		/// excludedTag holds the one excluded tag that is currently open. While it is non-empty,
		/// AppendText drops all text until CloseTag sees the same name.
		/// </summary>
		private string excludedTag = "";
		/// <summary>
		/// Entries are read back as ByteContent. Each one becomes an inline part keyed by its
		/// content ID.
		/// </summary>
		private ObjectList3 images = new ObjectList3(); //	Content ID for images
		private ObjectList3 links = new ObjectList3(); // Content Id for links and background
		private ObjectList3 attachments = new ObjectList3();
		/// <summary>
		/// Parsing fills plainText and htmlText together. SetMessageBase64 overwrites plainText and
		/// marks it as explicitly assigned.
		/// </summary>
		private TextBuffer2 plainText;
		private TextBuffer2 htmlText;
		/// <summary>
		/// Content type of the outer message built by HasTarget. GetOtherHeaders appends it to the
		/// base headers, and ClearMessage clears it.
		/// </summary>
		private string outerHeaders = "";
		private string currentDirectory = "";
		private string contentFilePath = "";
		/// <summary>
		/// sourceText, when non-empty, is read instead of sourceStream. contentFilePath is read
		/// after either of them during the same parse.
		/// </summary>
		private string sourceText = "";
		private string tempFilePath = "";
		private string outerContentType = "";
		/// <summary>
		/// Passed to SetPartOffset for the text parts, and exposed as the MessageTextEncoding
		/// setting.
		/// </summary>
		private int messageTextEncoding = 1;
		/// <summary>
		/// SetSourceText sets contentChanged and ParseContent clears it. plainTextAssigned lets
		/// RefreshBody keep a plain text that was set explicitly when it re-parses.
		/// </summary>
		private bool contentChanged = false;
		private bool plainTextAssigned;
		private DataStream sourceStream = null;
		private XmlTextParser parser;
		private MailEventSink eventSink;
		public HtmlMailBuilder(object t1, object t2):base(t1,t2)
		{
			// The sink is taken from the first argument only when it is a MailEventSink. Otherwise
			// events are dropped until SetOwner supplies one.
			if (t1 is MailEventSink)
			{
				eventSink = (MailEventSink)t1;
			}
			InitializeState();
		}

		/// <summary>
		/// Restores every setting to its default and builds fresh buffers and a new parser. Reset
		/// calls it too, so options set before a Reset do not survive it.
		/// </summary>
		private void InitializeState()
		{
			actionState = 0;
			useTempFile = true;
			overrideFilename = false;
			htmlMode = false;
			inPreformatted = false;
			inStyle = false;
			bodyPrepared = false;
			skipEmptyPlaintext = false;
			baseUrl = "";
			images = new ObjectList3();
			links = new ObjectList3();
			attachments = new ObjectList3();
			tempFile = null;
			plainText = null;
			htmlText = null;
			outerHeaders = "";
			currentDirectory = "";
			contentFilePath = "";
			sourceText = "";
			tempFilePath = "";
			messageTextEncoding = 1;
			removeStyleContent = false;
			excludeTags = new string[0];
			excludedTag = "";
			outerContentType = "";
			sourceStream = null;
			parser = null;
			contentChanged = false;
			plainTextAssigned = false;

			//  Initialize internals

			plainText = new TextBuffer2();
			htmlText = new TextBuffer2();
			parser = new XmlTextParser(this, syncRoot);
			// Parser options are set as name=value strings: HTML comments are kept, and less-than
			// validation is switched off.
			parser.Qj("HTMLComments=true");
			parser.Qj("ValidateLessThanSign=false");
		}

		public override void Reset()
		{
			InitializeState();
		}

		/// <summary>
		/// The parser is disposed before the base class releases its own resources.
		/// </summary>
		public override void DisposeResources(bool passive)
		{
			if (parser != null)
			{
				parser.Dispose();
			}
			base.DisposeResources(passive);
		}

		/// <summary>
		/// A new owner replaces the sink only when it is a MailEventSink; any other owner leaves
		/// the previous sink in place.
		/// </summary>
		public override void SetOwner(object o)
		{
			if (o is MailEventSink)
			{
				eventSink = (MailEventSink)o;
			}
			base.SetOwner(o);
		}

		public override void Send()
		{
			// Send passes 1 to Perform, and Abort passes 0, which Perform routes to uI.
			Perform(1);
		}

		public override void Abort()
		{
			Perform(0);
		}
	
		public override int GetActionState()
		{
			return actionState;
		}
		public override string GetOtherHeaders()
		{
			// The base headers are followed by the outer content type that HasTarget saved.
			return base.GetOtherHeaders() + this.outerHeaders;
		}
		public string TempFilePath()
		{
			return tempFilePath;
		}
		public void SetTempFilePath(string pccn)
		{
			tempFilePath = StringUtil2.T(pccn);
		}
		/// <summary>
		/// Getter and setter for outerContentType. When it is non-empty, HasTarget uses it in place
		/// of multipart/related or multipart/mixed for the outer message.
		/// </summary>
		public string GetToAddresses()
		{
			return outerContentType;
		}

		public void SetSourcePath(string pH)
		{
			outerContentType = pH;
		}
		public bool UseTempFile()
		{
			return useTempFile;
		}
		public void UseTempFile(bool value)
		{
			useTempFile = value;
		}

		/// <summary>
		/// Virtual hook that HasTarget and Perform read to choose between a temp file and an
		/// in-memory stream.
		/// </summary>
		protected internal virtual bool IsUsingTempFile()
		{
			return useTempFile;
		}

		/// <summary>
		/// Builds the message body into ms. With a part count of 1 and an empty htmlText, the plain
		/// text is the body. With skipEmptyPlaintext on, a count of 1, HTML present and empty plain
		/// text, the HTML is the body. Otherwise an outer message is built, with a nested
		/// multipart/alternative builder when HTML exists. The outer message is written to ms, and
		/// the message text becomes a MIME preamble.
		/// </summary>
		protected internal void HasTarget()
		{
			int count = 0;
			DataStream ms = null;
			try
			{
				if (IsUsingTempFile())
				{
					tempFile = TempFile.p(tempFilePath);
					try
					{
						ms = new BufferedStream(new FileByteStream(tempFile));
					}
					catch (System.IO.IOException)
					{
						// An IOException while opening the temp-file stream becomes EdiException
						// 306.
						throw new EdiException(306, "Error creating temporary file.");
					}
				}
				else
				{
					ms = new MemoryOutputStream();
				}

				MultipartMessage builder = null;
				MultipartMessage alternate = new MultipartMessage(null, syncRoot);

				// One body part plus one part per image, attachment and link. Example: 2 images, 1
				// attachment and 0 links give a count of 4, with part 0 for the text and parts 1–3
				// for the rest.
				count = 1 + images.Count + attachments.Count + links.Count;
				if (count == 1 && htmlText.a() == 0) // Just one part, plaintext
				{
					base.SetMessageBase64(plainText.S());
					// The raw header string is rewritten from GetOtherHeaders, so it includes
					// outerHeaders as it currently stands.
					SetOtherHeadersRaw(GetOtherHeaders());
				}
				else if (this.skipEmptyPlaintext && count == 1 && htmlText.a() > 0 && plainText.a() == 0)
				{ // end-user requested to use HTML content as PlainText content
					base.SetMessageBase64(htmlText.S());
					SetOtherHeadersRaw(GetOtherHeaders());
				}
				else
				{

					alternate.Qj("MaxParts=" + count + 3); // For overall message body

					//  Create structure of the object
					alternate.GetParts().Clear();
					// Creates count empty MimeEntity parts up front so the SetPart* calls below
					// can address each part by index.
					for (int i = 0; i < count; i++)
					{
						alternate.GetParts().Add(new MimeEntity());
					}

					// The nested builder holds the plain-text part at index 0 and the HTML part at
					// index 1.
					if (htmlText.a() > 0) // More than just text
					{

						// 
						//  Setup nested circumstances if there are more than one body content, when there is plaintext and html
						//  
						builder = new MultipartMessage(null, syncRoot);
						builder.GetParts().Add(new MimeEntity());
						builder.GetParts().Add(new MimeEntity());

						builder.ee(((EmptyBytes)this).h());
						builder.SetContentType("multipart/alternative");

						// First part is text/plain
						builder.SetPartBytes(0, TextEncoder.S(plainText.S()));
						builder.SetPartContentType(0, "text/plain");
						builder.SetPartOffset(0, messageTextEncoding);

						// Second part is text/html
						builder.SetPartBytes(1, TextEncoder.S(htmlText.S()));
						builder.SetPartOffset(1, messageTextEncoding);

						builder.SetPartContentType(1, "text/html");

						// Attach attributes
						string str = TextEncoder.U();
						// If TextEncoder.U() returns a non-empty string, it is written as a quoted
						// charset parameter on both text parts.
						if (str.Length > 0)
						{
							builder.SetPartEncoding(0, "charset=\"" + str + "\"");
							builder.SetPartEncoding(1, "charset=\"" + str + "\"");
						}

						// When other parts exist, the alternative builder becomes part 0 of the
						// outer message. The exception is when skipEmptyPlaintext is on and there
						// is no plain text; then the HTML alone becomes part 0.
						if (count > 1) // Attach text/alternate as one of the message parts
						{
							// When there are more than one parts, but no text Content-Part, we store HTML body in alternate
							if (skipEmptyPlaintext && plainText.a() == 0 && htmlText.a() > 0)
							{

								str = TextEncoder.U();
								if (str.Length != 0)
								{
									alternate.SetPartEncoding(0, "charset=\"" + str + "\"");
								}

								alternate.SetPartBytes(0, htmlText == null ? EmptyBytes.hmj : TextEncoder.S(htmlText.S()));
								alternate.SetPartContentType(0, "text/html");
								alternate.SetPartOffset(0, messageTextEncoding);
							}
							else
							{
								// The builder is written out first so its bytes can become part 0.
								// That part gets offset 4 and the builder's content type as its
								// description.
								builder.WriteBytesPart();
								alternate.SetPartBytes(0, builder.GetBodyBytes());
								alternate.SetPartOffset(0, 4);
								alternate.SetPartDescription(0, builder.GetContentType());
							}
						}
						else
						{
							// Only nested builder
							builder.SetPendingStream(ms);
							outerHeaders = builder.GetContentType();
							// The message text is reduced to a MIME preamble. With a temp file,
							// the base source path points at that file; otherwise the memory
							// stream is appended after this block.
							base.SetMessageBase64("\r\nThis is a message encoded in MIME format.\r\n\r\n");
							if (IsUsingTempFile())
							{
								base.SetSourcePath(tempFile.Pw());
							}
						}
					}
					else if (count > 1) // Attach content directly
					{
						string str = TextEncoder.U();
						if (str.Length != 0)
						{
							alternate.SetPartEncoding(0, "charset=\"" + str + "\"");
						}

						alternate.SetPartBytes(0, plainText == null ? EmptyBytes.hmj : TextEncoder.S(plainText.S()));
						alternate.SetPartContentType(0, "text/plain");
						alternate.SetPartOffset(0, messageTextEncoding);
					}
					else
					{
						base.SetMessageBase64(plainText.S());
					}

					//  Merge saved attachments as additional parts
					if (count > 1)
					{
						// An explicit OuterMimeContentType takes precedence. Otherwise any image
						// makes the outer type multipart/related, and anything else gives
						// multipart/mixed.
						if (outerContentType.Length > 0)
						{
							alternate.SetContentType(outerContentType);
						}
						else if (images.Count > 0) // When images available always headed to multipart/related
						{
							alternate.SetContentType("multipart/related");
						}
						else
						{
							alternate.SetContentType("multipart/mixed");
						}

						// Parts after 0 are filled in order: images, then attachments, then links.
						// This matches the count computed above.
						int n = 1; //	message combines parts 
						for (int i = 0; i < images.Count; i++)
						{ // Embedded Images
							string pathName = GetImage(i).GetTextContent();
							pathName = ResolvePath(pathName);
							byte[] s2 = GetImage(i).GetData();
							// An image that already holds bytes, such as one created from a data:
							// URI, is embedded directly. Otherwise its name is resolved against
							// currentDirectory and the file must exist, or EdiException 303 is
							// thrown.
							if (s2 != null && s2.Length > 0)
							{
								alternate.SetPartBytes(n, ((ByteContent)images[i]).GetData());
								alternate.SetPartContentType(n, "image/bmp");
							}
							else
							{
								EnsureFileExists(pathName);
								alternate.SetPartFileName(n, pathName);
							}
							string cid = GetImage(i).GetContentId();
							// Each image is marked inline with its content ID in angle brackets,
							// matching the cid: reference written into htmlText.
							alternate.SetPartHeader(n, "<" + cid + ">");
							alternate.SetPartLocation(n, "inline");
							n++;
						}
						// Each attachment object is placed into the part list at index n. When
						// overrideFilename is set, its file name is first replaced by its name.
						for (int i = 0; i < GetCcAddresses(); i++)
						{ // Message Attachments
							ObjectList3 p = alternate.GetParts();
							AttachmentPart ob = (AttachmentPart)attachments[i];
							if (overrideFilename)
							{
								ob.SetFileName(ob.GetName());
							}
							p.V(ob, n);
							n++;
						}
						for (int i = 0; i < links.Count; i++)
						{
							string s2 = GetLinkName(i);
							// Passing index i, which is in range, returns the stored ID, so it
							// matches the cid: reference written during parsing. The resolved file
							// must exist.
							string cid = LinkContentId(i, s2);
							s2 = ResolvePath(s2);
							EnsureFileExists(s2);
							alternate.SetPartFileName(n, s2);
							alternate.SetPartHeader(n, "<" + cid + ">");
							alternate.SetPartOffset(n, 2);
							string ext = "";
							int dot = s2.LastIndexOf(".", StringComparison.Ordinal);
							if (dot >= 0)
							{
								ext = StringUtil2.GO(s2, dot);
							}
							// The extension taken from the last dot must equal ".css" exactly to
							// get text/css with offset 1. Any other link keeps its stored content
							// type with offset 2.
							if (ext.Equals(".css"))
							{
								alternate.SetPartOffset(n, 1);
								alternate.SetPartContentType(n, "text/css");
							}
							else
							{
								alternate.SetPartOffset(n, 2);
								alternate.SetPartContentType(n, GetLinkContentType(i));
							}
							n++;
						}
						alternate.SetPendingStream(ms);
						outerHeaders = alternate.GetContentType();

						base.SetMessageBase64("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                            if (IsUsingTempFile())
                            {
                                base.SetSourcePath(tempFile.Pw());
                            }
                        }
                    }


                // Without a temp file, the bytes written to the memory stream are appended to the
                // message text, so the whole MIME body ends up in plainText.
                if (!IsUsingTempFile())
                {
                    base.SetMessageBase64(base.GetMessageText() + StringUtil2.xh(((MemoryOutputStream) ms).T()));
                }
                // Marks the body as built so Perform skips HasTarget. Perform clears the flag
                // again in its finally block.
                bodyPrepared = true;
            }
            finally
            {
                // The stream is closed even when building fails, and errors from closing it are
                // ignored.
                if (ms != null)
                {
                    try
                    {
                        ms.uZ();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Re-parses only when the content changed since the last parse. An explicitly assigned
        /// plain text is saved first and written back afterwards, because ParseContent rebuilds
        /// plainText from the source. Passing false keeps the images and links already collected.
        /// </summary>
        protected internal void RefreshBody()
        {
            if (contentChanged)
            {
                string msg = "";
                bool deleteFile = plainTextAssigned;
                if (deleteFile)
                {
                    msg = plainText.S();
                }
                ParseContent(false);
                if (deleteFile)
                {
                    plainText.g(0);
                    plainText.Py(msg);
                }
            }
        }

        /// <summary>
        /// 0 aborts through uI, 1 sends, and any other value does nothing. The busy check and the
        /// claim of actionState both happen under syncRoot, so a second Send during a send throws
        /// EdiException 166. The finally block runs whether or not the send succeeds.
        /// </summary>
        private void Perform(int doThread)
        {
            if (doThread == 0)
            {
                uI();
                return;
            }
            if (doThread != 1)
            {
                return;
            }
            RefreshBody();

            lock (syncRoot)
            {
                if (actionState != 0)
                {
                    throw new EdiException(166, "Busy performing current action.");
                }

                EnsureIdle();
                actionState = doThread;
            }

            try
            {

                if (!bodyPrepared)
                {
                    HasTarget();
                }

                RunAction(3);
            }

            finally
            {
                bodyPrepared = false;

                //
                // Cleanup working resources
                //
                if (tempFile != null)
                { // Temporary file always overriden
                    try
                    {
                        tempFile.M();
                    }
                    catch (Exception)
                    {
                        sF(new EdiException(304, "Could not delete temporary file \"" + tempFile.Y() + "\"."));
                    }
                    tempFile = null;
                }

                // Restore
                lock (syncRoot)
                {
                    // Idle state is restored under the same lock that was used to claim it.
                    actionState = 0;
                    us();
                    base.J();
                }
            }
        }

        protected internal override void ClearMessage()
        {
            // Also drops the attachments and the saved outer content type, so the next build
            // starts with only images and links.
            if (attachments != null)
            {
                attachments.Clear();
            }
            base.ClearMessage();
            outerHeaders = "";
        }
        /// <summary>
        /// Dispatches by setting name. When pr.S() is true, the branch returns the current value as
        /// a string; otherwise it stores the value from pr and the method returns "". Names not
        /// listed go to the base class.
        /// </summary>
        protected internal override string HandleProperty(SettingRequest pr)
        {
            if (pr.a("CurrentDirectory"))
            {
                if (pr.S())
                {
                    return CurrentDirectory();
                }
                else
                {
                    CurrentDirectory(pr.T());
                }
            }
            else if (pr.a("TempFilePath"))
            {
                if (pr.S())
                {
                    return TempFilePath();
                }
                else
                {
                    SetTempFilePath(pr.T());
                }
            }
            else if (pr.a("OuterMimeContentType"))
            {
                if (pr.S())
                {
                    return GetToAddresses();
                }
                else
                {
                    SetSourcePath(pr.T());
                }
            }
            else if (pr.a("OverrideFilename"))
            {
                if (pr.S())
                {
                    return OverrideFilename().ToString();
                }
                else
                {
                    OverrideFilename(pr.b());
                }
            }
            else if (pr.a("AttachmentType"))
            {
                // AttachmentType and AttachmentEncoding address one attachment by the index that
                // pr.a() returns.
                int n = pr.a();
                if (pr.S())
                {
                    return ((AttachmentPart)attachments[n]).GetContentType();
                }
                else
                {
                    ((AttachmentPart)attachments[n]).SetContentType(pr.T());
                }
            }
            else if (pr.a("MessageTextEncoding"))
            {
                if (pr.S())
                {
                    return messageTextEncoding.ToString();
                }
                else
                {
                    messageTextEncoding = pr.J();
                }
            }
            else if (pr.a("HTMLComments"))
            {
                // HTMLComments is read and written entirely by the parser.
                return parser.ReadProperty(pr);
            }
            else if (pr.a("UseTempFile"))
            {
                if (pr.S())
                {
                    return UseTempFile().ToString();
                }
                else
                {
                    this.UseTempFile(pr.b());
                }
            }
            else if (pr.a("AttachmentEncoding"))
            {
                int n = pr.a();
                if (pr.S())
                {
                    return ((AttachmentPart)attachments[n]).GetEncodingIndex().ToString();
                }
                else
                {
                    ((AttachmentPart)attachments[n]).SetEncodingIndex(pr.J());
                }
            }
            else if (pr.a("ConvertImgData2CID"))
            {
                if (pr.S())
                {
                    return convertImgDataToCid.ToString();
                }
                else
                {
                    convertImgDataToCid = pr.b();
                }
            }
            else if (pr.a("RemoveStyleContent"))
            {
                if (pr.S())
                {
                    return removeStyleContent.ToString();
                }
                else
                {
                    removeStyleContent = pr.b();
                }
            }
            else if (pr.a("ExcludeTags"))
            {
                if (pr.S())
                {
                    return StringUtil2.GT(excludeTags, ",");
                }
                else
                {
                    // The value is split on commas by StringUtil2.E, and reading it joins the list
                    // back with commas.
                    excludeTags = StringUtil2.E(pr.T(), ",", true, false);
                }
            }
            else if (pr.a("SkipEmptyPlaintextPart"))
            {
                if (pr.S())
                {
                    return skipEmptyPlaintext.ToString();
                }
                else
                {
                    skipEmptyPlaintext = pr.b();
                }
            }
            else
            {
                return base.HandleProperty(pr);
            }

            return "";
        }
        /// <summary>
        /// Throws EdiException 303 naming the path when TempFile.w() is false for it.
        /// </summary>
        private void EnsureFileExists(string path)
        {
            TempFile f = new TempFile(path);
            if (!f.w())
            {
                throw new EdiException(303, "File '" + path + "' does not exist.");
            }
        }
        //	Number of attachments
        public int GetCcAddresses()
        {
            return attachments.Count;
        }

        public bool OverrideFilename()
        {
            return overrideFilename;
        }
        public void OverrideFilename(bool value)
        {
            overrideFilename = value;
        }

        private void ClearLinks()
        {
            images.Clear();
            links.Clear();
        }
        /// <summary>
        /// Clears both buffers and the tag-tracking state, then reads the sources in 4096-character
        /// chunks. In htmlMode the chunks go to the parser; otherwise they are copied unchanged
        /// into htmlText. images and links are cleared only when contentAssigned is true. Any
        /// IOException while reading becomes EdiException 305.
        /// </summary>
        private void ParseContent(bool contentAssigned)
        {
            if (contentAssigned)
            {
                ClearLinks();
            }
            plainText.g(0);
            htmlText.g(0);
            inPreformatted = false;
            inStyle = false;
            baseUrl = "";
            excludedTag = "";
            parser.FinishParsing();
            ((EmptyBytes) parser).a(LX());

            long count = 0;
            char[] bufferArr = new char[4096];
            System.IO.TextReader reader;

            try
            {
                if (sourceText.Length > 0 || sourceStream != null)
                {
                    if (sourceText.Length > 0)
                    {
                        reader = new System.IO.StringReader(sourceText);
                    }
                    else
                    {
                        // A stream source is read through DictionaryUtil.i with TextEncoder.U() as
                        // its second argument.
                        reader = DictionaryUtil.i(sourceStream, TextEncoder.U());
                    }

                    while ((count = reader.Read(bufferArr, 0, bufferArr.Length)) > 0)
                    {
                        if (htmlMode)
                        {
                            parser.AppendChars(bufferArr, 0, (int)count);
                        }
                        else
                        {
                            htmlText.QA(bufferArr, 0, (int)count);
                        }
                    }
                }

                // The file is read after any text or stream content, so both feed the same parse.
                if (contentFilePath.Length > 0)
                {
                    DataStream s = null;
                    try
                    {
                        s = new BufferedWriter(new FileReadStream2(contentFilePath));
                        reader = DictionaryUtil.i(s, TextEncoder.U());

                        while ((count = reader.Read(bufferArr, 0, bufferArr.Length)) > 0)
                        {
                            if (htmlMode)
                            {
                                parser.AppendChars(bufferArr, 0, (int)count);
                            }
                            else
                            {
                                htmlText.QA(bufferArr, 0, (int)count);
                            }
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (s != null)
                            {
                                s.uZ();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
                throw new EdiException(305, "Cannot read file.");
            }


            // The parse is closed with ValidateEndState(false) before the change flags are
            // cleared.
            parser.ValidateEndState(false);

            contentChanged = false;
            plainTextAssigned = false;
        }

        /// <summary>
        /// The index is first checked by GetRecipient, which also fills a null slot with a new
        /// ByteContent.
        /// </summary>
        public ByteContent GetImage(int n)
        {
            GetRecipient(n);
            return ((ByteContent)images[n]);
        }	//	Check image number
        internal void GetRecipient(int n)
        {
            // Throws EdiException 202 for any index outside 0 to Count-1.
            if (n < 0 || n >= images.Count)
            {
                throw new EdiException(202, "Inavlid ImageIndex.");
            }
            if (images[n] == null)
            {
                images.V(new ByteContent(), n);
            }
        }

        /// <summary>
        /// New source marks the content as changed, forgets any explicitly set plain text, and
        /// re-parses at once with images and links cleared.
        /// </summary>
        public void SetSourceText(string pccm)
        {
            sourceText = pccm;
            contentChanged = true;
            plainTextAssigned = false;
            ParseContent(true);
        }
        public string CurrentDirectory()
        {
            return currentDirectory;
        }

        public void CurrentDirectory(string pccl)
        {
            // An empty directory is stored as ".".
            if (pccl.Equals(""))
            {
                pccl = ".";
            }

            currentDirectory = pccl;
        }
        /// <summary>
        /// Trims the path, returns rooted paths unchanged, and combines relative ones with
        /// currentDirectory through TempFile.
        /// </summary>
        private string ResolvePath(string s)
        {
            s = s.Trim();
            if (Path.IsPathRooted(s))
            {
                return s;
            }
            else
            {
                return new TempFile(currentDirectory, s).Pw();
            }
        }

        //	Filter any unwanted characters from Filename (when CID is not specified)
        private string ToValidName(string s)
        {
            // Letters and digits are copied as they are; every other character is appended through
            // Py's int overload instead of as a character.
            TextBuffer2 sb = new TextBuffer2();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (char.IsLetterOrDigit(ch))
                {
                    sb.Py(ch);
                }
                else
                {
                    sb.Py(((int)ch));
                }
            }
            return sb.S();
        }

        /// <summary>
        /// Linear search by exact name; returns -1 when the name is not found.
        /// </summary>
        private int IndexOfName(string str, ObjectList3 l)
        {
            for (int i = 0; i < l.Count; i ++)
            {
                if (((ContentPart)l[i]).GetName().Equals(str))
                {
                    return i;
                }
            }
            return  - 1;
        }

		/// <summary>
		/// Normalizes str with StringUtil2.w(3, ...), then uses n if it is in range, or otherwise
		/// looks the name up. An unknown name is appended as a new ByteContent whose type follows
		/// the extension (GIF, JPG/JPEG, PNG, BMP, else application/binary), with an ID built by
		/// ToValidName. A null stored ID is filled the same way. A resource referenced repeatedly
		/// therefore maps to one entry and one ID.
		/// </summary>
		private string ResolveContentId(int n, ObjectList3 l, string str)
		{
			str = StringUtil2.w(3, str);

			// OpenTag passes -1, which forces a lookup by name.
			if (n == - 1 || n >= l.Count)
			{
				n = IndexOfName(str, l);
			}
			if (n == - 1)
			{
				string ext = str.IndexOf(".", StringComparison.Ordinal) >= 0?StringUtil2.GO(str, str.IndexOf(".", StringComparison.Ordinal)):"";
				if (StringUtil2.Gd(ext, ".GIF"))
				{
					l.Add(new ByteContent(str, ToValidName(str), "image/gif"));
				}
				else if (StringUtil2.Gd(ext, ".JPG") || StringUtil2.Gd(ext, ".JPEG"))
				{
					l.Add(new ByteContent(str, ToValidName(str), "image/jpeg"));
				}
				else if (StringUtil2.Gd(ext, ".PNG"))
				{
					l.Add(new ByteContent(str, ToValidName(str), "image/png"));
				}
				else if (StringUtil2.Gd(ext, ".BMP"))
				{
					l.Add(new ByteContent(str, ToValidName(str), "image/bmp"));
				}
				else
				{
					l.Add(new ByteContent(str, ToValidName(str), "application/binary"));
				}
				n = l.Count - 1;
			}

			string k = ((ByteContent)l[n]).GetContentId();
			if (k == null)
			{
				((ByteContent)l[n]).SetContentId(k = ToValidName(str));
			}
			return k;
		}

	/// <summary>
	/// Accepts only the form data:&lt;type&gt;;&lt;encoding&gt;,&lt;payload&gt;; any other shape
	/// returns "". The payload is decoded by StringUtil2.C and hashed with SHA-1 to build an ID of
	/// the form data-&lt;type&gt;-sha1-&lt;hash&gt;. If an image with that name already exists, its
	/// content ID is returned; otherwise a new image holding the bytes is added.
	/// </summary>
	private string DataUriToContentId(string str) {
			if (!str.StartsWith("data:", StringComparison.Ordinal)) {
				// Not a valid recognized signature
				return "";
			}

			str = StringUtil2.GO(str, "data:".Length);

			int p = str.IndexOf(";", StringComparison.Ordinal);
			if (p < 0) {
				// Invalid recognized
				return "";
			}

			string mimeType = StringUtil2.o(str, 0, p);
			str = StringUtil2.GO(str, p + 1).Trim();

			p = str.IndexOf(",", StringComparison.Ordinal);
			if (p < 0) {
				// Invalid recognized
				return "";
			}

			string encType = StringUtil2.o(str, 0, p).Trim();

			str = StringUtil2.GO(str, p + 1).Trim();

			// Only base64 is accepted. Any other encoding returns "", which OpenTag reports
			// through OnStatusMessage.
			if (!StringUtil2.Gd(encType, "base64")) {
				return "";
			}

			byte[] bv = StringUtil2.C(str);
			string CID = "data-" + ToValidName(mimeType) + "-sha1-" + StringUtil2.xd(HashComputer.ComputeSha1(bv));

			p = IndexOfName(CID, images);

			if (p >= 0) {
				// already defined
				return ((ByteContent)images[p]).GetContentId();
			}

			images.Add(new ByteContent(bv, CID, mimeType));

			return CID;
		}

	private string ImageContentId(int n, string str) {
			return ResolveContentId(n, images, str);
		}

        private string LinkContentId(int n, string str)
        {
            return ResolveContentId(n, links, str);
        }

        private string GetLinkName(int n)
        {
            return ((ContentPart)links[n]).GetName();
        }
        private string GetLinkContentType(int n)
        {
            return ((ContentPart)links[n]).GetContentType();
        }

        //	GetPlainText
        public override string GetMessageText()
        {
            return plainText.S();
        }

        //	SetPlainText
        public override void SetMessageBase64(string v)
        {
            plainText.g(0);
            if (v != null)
            {
                plainText.Py(v);
            }
            // Marks the text as explicitly set so RefreshBody can restore it after a re-parse.
            plainTextAssigned = true;
        }

        public void SetHtmlMode(bool pw)
        {
            htmlMode = pw;
        }

        /// <summary>
        /// Joins a base and a URL. If StringUtil2.TQ holds for either side, the other side is
        /// returned. A URL with ':' as its second character is returned as it is. A '/' is added
        /// when the base ends in neither separator. Example: base "dir" and URL "img/b.gif" give
        /// "dir/img/b.gif".
        /// </summary>
        private static string CombineUrl(string pccd, string url)
        {
            if (StringUtil2.TQ(pccd))
            {
                return url;
            }
            if (StringUtil2.TQ(url))
            {
                return pccd;
            }
            if (url.Length > 1 && url[1] == ':')
            { // Windows
                return url;
            }
            // For a URL that starts with a separator, the base is cut after its first '/', or
            // after its first '\' when there is no '/', and the URL loses its leading character.
            if (url.StartsWith("/", StringComparison.Ordinal) || url.StartsWith("\\", StringComparison.Ordinal))
            {
                // Start of URL path, if / was not found use \ character as next possible path divider
                var pos = pccd.IndexOf("/", StringComparison.Ordinal);
                if (pos < 0)
                {
                    pos = pccd.IndexOf("\\", StringComparison.Ordinal);
                }

                if (pos >= 0)
                {
                    pccd = StringUtil2.o(pccd, 0, pos + 1);
                }
                url = StringUtil2.GO(url, 1);
            }

            if (!pccd.EndsWith("/", StringComparison.Ordinal) && !pccd.EndsWith("\\", StringComparison.Ordinal))
            {
                pccd += "/";
            }

            return pccd + url;
        }

        /// <summary>
        /// Each event handler forwards to eventSink only when the constructor or SetOwner supplied
        /// one; otherwise the event is dropped.
        /// </summary>
        public override void OnTraceMessage(string source, int code, string text, string detail)
        {
            if (eventSink != null)
            {
                eventSink.yL(source, code, text);
            }
        }
        public override void OnStatus(int code, string text)
        {
            if (eventSink != null)
            {
                eventSink.Bv(code, text);
            }
        }

        public override void OnStarted(int index)
        {
            if (eventSink != null)
            {
                eventSink.cB(index);
            }
        }

        public override void OnChunkReceived(int index, long position, byte[] data)
        {
            // The chunk is stored in transferBytes before notifying, and
            // progressTrackers[index].V(position) is passed along with the position.
            transferBytes = data;
            if (eventSink != null)
            {
                eventSink.NQ(index, position, progressTrackers[index].V(position), data);
            }
        }

        public override void OnFinished(int index)
        {
            if (eventSink != null)
            {
                eventSink.cK(index);
            }
        }

        public override void OnStatusMessage(int code, string text)
        {
            if (eventSink != null)
            {
                eventSink.Br(code, text);
            }
        }

        /// <summary>
        /// Appends parsed text to htmlText and a whitespace-collapsed copy to plainText. Outside
        /// PRE, runs of tab, CR, LF or space become a single space, and a space or newline already
        /// at the end of plainText counts as the start of a run. htmlText keeps every whitespace
        /// character. Example: "a  \n b" adds "a b" to plainText. The placeholders from
        /// ResolveEntity become &lt;, &gt;, &amp;, space and " in plain text and entities in HTML.
        /// </summary>
        public void AppendText(string pL)
        {
            bool wnd = false;
            string js;

            if (plainText.a() > 0)
            {
                char ch = StringUtil2.GU(plainText, plainText.a() - 1);
                if (ch == ' ' || ch == '\n')
                {
                    wnd = true;
                }
            }
            // With RemoveStyleContent on, text inside a style section is dropped from both
            // buffers, as is all text inside an excluded tag.
            if (removeStyleContent && inStyle)
            {
                return;
            }
            if (excludedTag.Length > 0)
            { // Ignore contents of unwanted tag
                return;
            }

            js = pL;

            for (int i = 0; i < js.Length; i++)
            {
                char ch = js[i];
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        htmlText.Py(ch);
                        if (inPreformatted)
                        {
                            plainText.Py(ch);
                        }
                        else
                        {
                            if (wnd)
                            {
                                continue;
                            }
                            plainText.Py(' ');
                        }
                        wnd = true;
                        break;
                    case '\u0001':
                        plainText.Py('<');
                        wnd = false;
                        htmlText.Py("&lt;");
                        break;
                    case '\u0002':
                        plainText.Py('>');
                        wnd = false;
                        htmlText.Py("&gt;");
                        break;
                    case '\u0003':
                        plainText.Py('&');
                        wnd = false;
                        htmlText.Py("&amp;");
                        break;
                    case '\u0004':
                        plainText.Py(' ');
                        wnd = true;
                        htmlText.Py(""); // nBSP is not generated.
                        break;
                    case '\u0005':
                        plainText.Py('"');
                        wnd = false;
                        htmlText.Py("&quot;");
                        break;
                    default:
                        plainText.Py(ch);
                        wnd = false;
                        htmlText.Py(ch);
                        break;
                }
            }
        }

        public void OnTextSegment(string s, string s2)
        {
        }

        public void OnStatus(string str)
        {
        }

        /// <summary>
        /// Makes sure plainText ends with a space or newline, but the string itself goes only into
        /// htmlText.
        /// </summary>
        public void AppendSpacedText(string str)
        {
            if (plainText.a() > 0)
            {
                char ch = StringUtil2.GU(plainText, plainText.a() - 1);
                if (ch != ' ' && ch != '\n')
                {
                    plainText.Py(' ');
                }
            }
            htmlText.Py(str);
        }

        /// <summary>
        /// Maps lt, gt, amp, nbsp and quot to the placeholder characters that AppendText and
        /// OpenTag translate back. Any other name leaves s2A[0] unchanged.
        /// </summary>
        public void ResolveEntity(string s, string[] s2A)
        {
            if (StringUtil2.Gd(s, "lt"))
            {
                s2A[0] = "\u0001";
                return;
            }
            if (StringUtil2.Gd(s, "gt"))
            {
                s2A[0] = "\u0002";
                return;
            }
            if (StringUtil2.Gd(s, "amp"))
            {
                s2A[0] = "\u0003";
                return;
            }
            if (StringUtil2.Gd(s, "nbsp"))
            {
                s2A[0] = "\u0004";
                return;
            }
            if (StringUtil2.Gd(s, "quot"))
            {
                s2A[0] = "\u0005";
                return;
            }
        }

        /// <summary>
        /// Writes the tag and its attributes to htmlText and rewrites local resources. IMG SRC,
        /// LINK HREF not starting with '/', and BODY BACKGROUND become cid: references registered
        /// through ImageContentId or LinkContentId. BASE HREF sets baseUrl for later references. It
        /// also tracks PRE, Style and excluded tags, and adds line breaks or indentation to
        /// plainText.
        /// </summary>
        public void OpenTag(string s1, string s2, string tagName, bool empty)
        {
            htmlText.Py("<").Py(tagName);
            bool isIMG = StringUtil2.Gd(tagName, "IMG");
            bool isLINK = StringUtil2.Gd(tagName, "LINK");
            bool isBACK = StringUtil2.Gd(tagName, "BODY");
            bool isBASE = StringUtil2.Gd(tagName, "BASE");
            if (StringUtil2.Gd(tagName, "PRE"))
            {
                inPreformatted = true;
            }
            if (StringUtil2.Gd(tagName, "Style"))
            {
                inStyle = true;
            }
            // Only the first matching excluded tag is remembered, and only when none is open, so a
            // nested excluded tag does not replace it.
            if (excludeTags.Length != 0 && excludedTag.Length == 0)
            {
                for (int i = 0; i < excludeTags.Length; i++)
                {
                    if (StringUtil2.Gd(tagName, excludeTags[i]))
                    {
                        excludedTag = excludeTags[i];
                        break;
                    }
                }
            }
            for (int i = 0; i < parser.Attributes.Count; i++)
            {
                HtmlAttribute att = (HtmlAttribute)parser.Attributes[i];
                string name = att.C();
                string url = att.f();
                if (url.ToLower(CultureInfo.InvariantCulture).StartsWith("file:///", StringComparison.Ordinal))
                {
                    url = StringUtil2.GO(url, 8);
                }

                htmlText.Py(" " + name);
                if (url.Length > 0)
                {
                    bool external = url.IndexOf("://", StringComparison.Ordinal) >= 0;
                    //  External includes CID references

                    //  Some HTML tags might not contain full Url for resources, those their
                    //  containing anchors contain full Url.  
                    //  In this case we set base of Url to that link,
                    //  But we also do check if to links containing full Url's occur and raw attribute,
                    //  If link with fullUrl  last used as base Url, 
                    //  loose Url resources will not get resolved properly.
                    //
                    //  Both cases are covered by the code below:
                    if (!external && !StringUtil2.TQ(baseUrl) && !url.StartsWith("data:", StringComparison.Ordinal))
                    {
                        external = baseUrl.IndexOf("://", StringComparison.Ordinal) >= 0;
                    }

                    // The value is quoted with ' when it contains a double quote after its first
                    // character, and with " otherwise.
                    char chr = url.IndexOf("\"", StringComparison.Ordinal) > 0?'\'':'"';
                    htmlText.Py("=" + chr);
                    if (isIMG && !external && StringUtil2.Gd(name, "SRC"))
                    {
                        if (url.StartsWith("data:", StringComparison.Ordinal))
                        {
                            // data: sources become cid: references only when ConvertImgData2CID is
                            // on. If conversion fails, a status message is raised and nothing is
                            // written between the quotes.
                            if (convertImgDataToCid)
                            {
                                string cid = DataUriToContentId(url);
                                if (StringUtil2.TQ(cid))
                                {
                                    this.OnStatusMessage(0, "Failed to convert IMG data to CID: " + url);
                                }
                                else
                                {
                                    htmlText.Py("cid:" + cid);
                                }
                            }
                            else
                            {
                                htmlText.Py(url);
                            }
                        }
                        else
                        {
                            // Relative image paths are joined with baseUrl before lookup, so the
                            // same file referenced twice reuses one ID.
                            htmlText.Py("cid:" + ImageContentId(-1, CombineUrl(baseUrl, url)));
                        }
                    }
                    else if (isLINK && !external && StringUtil2.Gd(name, "HREF") && url[0] != '/')
                    {
                        htmlText.Py("cid:" + LinkContentId(-1, CombineUrl(baseUrl, url)));
                    }
                    else if (isBACK && !external && StringUtil2.Gd(name, "BACKGROUND"))
                    {
                        // Backgrounds with an image extension go to images; anything else goes to
                        // links.
                        if (IsImageFile(url))
                        {
                            htmlText.Py("cid:" + ImageContentId(-1, CombineUrl(baseUrl, url)));
                        }
                        else
                        {
                            htmlText.Py("cid:" + LinkContentId(-1, CombineUrl(baseUrl, url)));
                        }
                    }
                    else if (isBASE && StringUtil2.Gd(name, "HREF"))
                    {
                        baseUrl = url;
                        htmlText.Py(url);
                    }
                    else
                    {
                        // Other values are written with placeholders turned back into entities,
                        // and the nbsp placeholder is written as an empty string.
                        char[] chrA = url.ToCharArray();
                        for (int j = 0; j < chrA.Length; j++)
                        {
                            switch (chrA[j])
                            {
                                case '\u0001':
                                    htmlText.Py("&lt;");
                                    break;
                                case '\u0002':
                                    htmlText.Py("&gt;");
                                    break;
                                case '\u0003':
                                    htmlText.Py("&amp;");
                                    break;
                                case '\u0004':
                                    htmlText.Py("");
                                    break;
                                case '\u0005':
                                    htmlText.Py("&quot;");
                                    break;
                                default:
                                    htmlText.Py(chrA[j]);
                                    break;
                            }
                        }
                    }
                    htmlText.Py(chr);
                }
            }
            htmlText.Py(">");

            // Example: <P> adds two CRLFs, while <LI> adds one CRLF followed by two spaces of
            // indent, since LI matches both checks.
            if (StringUtil2.Gd(tagName, "P"))
            {
                plainText.Py("\r\n\r\n");
            }
            else if (StringUtil2.Gd(tagName, "BR") || StringUtil2.Gd(tagName, "LI") || StringUtil2.Gd(tagName, "DT") || StringUtil2.Gd(tagName, "DD") || StringUtil2.Gd(tagName, "UL") || StringUtil2.Gd(tagName, "H1") || StringUtil2.Gd(tagName, "H2") || StringUtil2.Gd(tagName, "H3") || StringUtil2.Gd(tagName, "H4") || StringUtil2.Gd(tagName, "H5") || StringUtil2.Gd(tagName, "H6") || StringUtil2.Gd(tagName, "H7") || StringUtil2.Gd(tagName, "H8") || StringUtil2.Gd(tagName, "H9") || StringUtil2.Gd(tagName, "DIV") || StringUtil2.Gd(tagName, "OL") || StringUtil2.Gd(tagName, "TR"))
            {
                plainText.Py("\r\n");
            }
            if (StringUtil2.Gd(tagName, "TD") || StringUtil2.Gd(tagName, "TH") || StringUtil2.Gd(tagName, "LI") || StringUtil2.Gd(tagName, "DT") || StringUtil2.Gd(tagName, "DD"))
            {
                plainText.Py("  ");
            }
        }

        /// <summary>
        /// Clears the PRE and Style flags, and the excluded tag when its name closes. A closing tag
        /// is written unless the element was empty.
        /// </summary>
        public void CloseTag(string s1, string s2, string tagName, bool empty)
        {
            if (StringUtil2.Gd(tagName, "PRE"))
            {
                inPreformatted = false;
            }
            if (StringUtil2.Gd(tagName, "Style"))
            {
                inStyle = false;
            }
            if (StringUtil2.Gd(tagName, excludedTag))
            {
                excludedTag = "";
            }
            if (!empty)
            {
                htmlText.Py("</" + tagName + ">");
            }
        }

        /// <summary>
        /// Processing instructions, comments, conditional comments and declarations are copied to
        /// htmlText only, never to plainText.
        /// </summary>
        public void AppendProcessingInstruction(string pG)
        {
            htmlText.Py("<?" + pG + ">");
        }

        public void AppendComment(string v)
        {
            htmlText.Py("<!--" + v + "-->");
        }

        public void AppendConditionalComment(string ps, string pM)
        {
            // Conditions starting with "if", or equal to "endif", are written as <![...]>;
            // anything else wraps pM in <![ ps [ ... ]]>.
            if (ps.ToLower(CultureInfo.InvariantCulture).StartsWith("if", StringComparison.Ordinal) || StringUtil2.Gd(ps, "endif"))
            {
                htmlText.Py("<![" + ps + "]>");
            }
            else
            {
                htmlText.Py("<![ " + ps + " [" + pM + "]]>");
            }
        }

        public void AppendDeclaration(string pm)
        {
            htmlText.Py("<!" + pm + ">");
        }

        private bool IsImageFile(string path)
        {
            // Lowercases and trims the path, then checks for a .jpg, .bmp, .png, .gif or .jpeg
            // ending.
            path = path.ToLower(CultureInfo.InvariantCulture).Trim();
            if (path.EndsWith(".jpg", StringComparison.Ordinal) || path.EndsWith(".bmp", StringComparison.Ordinal) || path.EndsWith(".png", StringComparison.Ordinal) || path.EndsWith(".gif", StringComparison.Ordinal) || path.EndsWith(".jpeg", StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }
    }
}
