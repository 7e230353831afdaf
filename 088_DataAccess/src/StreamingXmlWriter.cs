/*
 * Feeds XML text into the inherited parser from one of several sources and writes each parsed
 * token out to a stream, a listener, a file or an in-memory transcript. ProcessPending picks the
 * source. ReadStream, ParseFile and ReadFromListener read it in chunks, and AppendChars hands each
 * chunk to the parser and ends the document on the last one. Each parser callback becomes a
 * numbered event that flows through DispatchEvent, RouteEvent and EmitEvent into WriteOutput, and
 * subclasses override these steps to filter events. Finish restores the defaults and is run by the
 * constructor.
 */
using DataAccess;
using System;
namespace DataAccess {
    internal partial class StreamingXmlWriter : DigestNameResolver {
        /// <summary>
        /// Passed unchanged to eventSink with every written text and again at document end. Finish
        /// sets it to -1.
        /// </summary>
        private int level;

        private bool writeEnabled;

        /// <summary>
        /// Set through SetCollectNamespaces. When true, text written to OutputStream or outputFile
        /// is also added to transcript.
        /// </summary>
        private bool keepTranscript;

        private bool writeFile;

        /// <summary>
        /// Read through IsAtEnd. When false, WriteOutput raises error 111 instead of opening an
        /// outputFile for which TempFile(...).w() is true.
        /// </summary>
        private bool overwrite;

        /// <summary>
        /// Counts the characters handed to the parser in the current document. Zero marks the first
        /// chunk for the byte order mark test in AppendChars.
        /// </summary>
        private long charsProcessed;

        private IEventSink eventSink;

        protected internal DataStream InputStream;

        protected internal DataStream OutputStream;

        /// <summary>
        /// Opened on the first write and kept open across chunks until the document ends or a write
        /// fails.
        /// </summary>
        private DataStream outputFileStream;

        /// <summary>
        /// Copy target for incoming text. It is opened on the first chunk and closed after the
        /// last.
        /// </summary>
        private DataStream echoStream;

        ByteBuffer2 sourceFile = new ByteBuffer2();

        ByteBuffer2 inputFile = new ByteBuffer2();

        ByteBuffer2 outputFile = new ByteBuffer2();

        ByteBuffer2 outputText = new ByteBuffer2();

        ByteBuffer2 transcript = new ByteBuffer2();

	    ///<summary>
	    ///Creates a new instance based on the provided values. 
	    ///</summary>	
	    public StreamingXmlWriter(object first, object second) : base(first, second) {
		    // EdiException from the initial reset is swallowed, so that exception does not stop
		    // construction.
		    try {
				Finish();
			} catch (EdiException) {
			}
			
		
		    return;
	    }

	    private void ReadStream(DataStream stream) {
		    int count = 0;
			try {
				// Decodes with the encoding named by LX() in chunks of 4096 characters. Each chunk
				// is echoed by WriteToFile before the parser sees it.
				System.IO.StreamReader reader = ArrayUtil.V((System.IO.Stream)stream, System.Text.Encoding.GetEncoding(LX()));
				char[] buffer = new char[4096];
				while( (count = reader.Read(buffer, 0,  buffer.Length)) > 0 ) {
					WriteToFile(new string(buffer, 0,  count), false);
					AppendChars(buffer, count, false);
				}
				// The final pair of calls with last set closes the echo file and finishes the
				// document. Both run even when the stream was empty.
				WriteToFile("", true);
				AppendChars(buffer, 0, true);
			}
			catch( System.IO.IOException ex ) {
				throw new EdiException(ex, 305, EdiException.J(ex));
			}
		
		    return;
	    }

	    public string GetTreatEntityAsText() {
		    return outputText.f();
	    }

        /// <summary>
        /// Returns the overwrite flag, not a position. NamespaceAwareWriter hides it with a
        /// same-named method that returns its scope count.
        /// </summary>
        public bool IsAtEnd() {
		    return overwrite;
	    }

	    public void AddInput(string path) {
		    inputFile.M(path);
		
		    return;
	    }

	    public void SetOutputText(string text) {
		    outputText.M(text);
		
		    return;
	    }

	    public void SetTranscript(string text) {
		    transcript.M(text);
		
		    return;
	    }

	    public void SetLevel(int value) {
		    level = value;
		
		    return;
	    }

	    public void SetCollectNamespaces(bool value) {
		    keepTranscript = value;
		
		    return;
	    }

	    public void SetWriteFile(bool value) {
		    writeFile = value;
		
		    return;
	    }

	    public void SetAtEnd(bool value) {
		    overwrite = value;
		
		    return;
	    }

	    public void SetEventSink(IEventSink sink) {
		    eventSink = sink;
		
		    return;
	    }

	    ///<summary>
	    ///writes a specified value onto the write stream 
	    ///</summary>	
	    public void WriteChunk(string text, bool last) {
		    WriteToFile(text, last);
			this.FeedText(text, ((EmptyBytes)this).k(text), last);
		
		    return;
	    }

	    public void ProcessPending() {
			IProcessListener listener;
			
			// Only the first available source is used, tried in this order: InputStream with a
			// positive uP(), the listener, sourceFile, inputFile, then outputText.
			if( InputStream != null ) {
				int available = -1;
				try {
					// If uP throws, available stays -1 and the stream is passed over.
					available = InputStream.uP();
				} catch(System.IO.IOException) {
				}
				
				if( available > 0 ) {
					ReadStream(InputStream);
					return;
				}
			}
			
			listener = base.GetResolveXPathOnSet();
			if( listener != null && listener.mX() && !listener.my() ) {
				ReadFromListener();
				return;
			}
			
			if( sourceFile.k() > 0 ) {
				this.ParseFile(sourceFile.f());
				return;
			}
		
			if( inputFile.k() > 0 ) {
				this.ParseFile(inputFile.f());
				return;
			}
			
			if( outputText.k() > 0 ) {
				this.FeedText(outputText.f(), outputText.k(), true);
				return;
			}
		
		    return;
	    }

	    ///<summary>
	    ///Resets the serializer, as if it was constructed again 
	    ///</summary>	
	    public override void Finish() {
                // Resets parser options and per-document state. It does not touch inputFile,
                // outputFile, outputText, transcript, writeFile, overwrite or the streams.
                // Reporter is cleared, so SetReporter must follow any reset.
                base.Finish();
			SetTreatEntityAsText(true);
			SetPreserveWhitespace(true);
			SetCacheContent(true);
			level = -1;
			writeEnabled = true;
			keepTranscript = false;
			charsProcessed = 0;
			eventSink = null;
			Reporter = null;
		
		    return;
	    }

	    private void FeedText(string text, int length, bool last) {
		    AppendChars(text.ToCharArray(), length, last);
		
		    return;
	    }

	    private void ParseFile(string path) {
            int count = 0;
            System.IO.TextReader reader = null;
            try {
                reader = DictionaryUtil.i((DataStream)(System.IO.Stream)new BufferedWriter((System.IO.Stream)(DataStream)new FileReadStream2(path)), LX());
                char[] buffer = new char[10000];
                // Reads chunks of 10000 characters and, unlike ReadStream, does not echo them
                // through WriteToFile.
                while( (count = reader.Read(buffer, 0,  buffer.Length)) > 0 ) {
                    AppendChars(buffer, count, false);
                    ((EmptyBytes)this).J();
                }
                AppendChars(buffer, 0, true);
            }
            catch( System.IO.IOException ex ) {
                throw new EdiException(ex, 303, "Could not parse XML file: " + EdiException.J(ex));
            }
            finally {
                // The reader is closed on every path. Errors from closing are ignored so they do
                // not replace an error from parsing.
                if( reader != null ) {
                    try {
                        reader.Close();
                    }
                    catch( System.IO.IOException ) {
                    }				
                }
            }

        }

        private void ReadFromListener() {
            IProcessListener listener = base.GetResolveXPathOnSet();
            if( listener == null ) {
                return;
            }
            // The flag is passed as an array so listener.Kr can set it. Nothing else in this loop
            // writes done[0], so the loop ends only when the listener sets it.
            bool[] done = new bool[2];
            done[0] = false;
            while( done[0] == false ) {
                listener.Is("");
                listener.Kr(-1, 1, done);
                string chunk = listener.mr();
                WriteToFile(chunk, false);
                this.FeedText(chunk, ((EmptyBytes)this).k(chunk), false);
            }
            // After the loop, the empty last chunk closes the echo file and finishes the document.
            listener.Ie(true);
            WriteToFile("", true);
            this.FeedText("", 0, true);
        }

        private void WriteToFile(string text, bool last) {
		    // Copying happens only when writeFile is set or sourceFile.k() is positive, and
		    // sourceFile is preferred as the target path. If the chosen path fails the k() test,
		    // the text goes to outputText instead.
		    if( writeFile || sourceFile.k() > 0 ) {
				string path = sourceFile.k() > 0 ? sourceFile.f() : inputFile.f();
				if( ((EmptyBytes)this).k(path) > 0 ) {
					try {
						if( echoStream == null ) {
							echoStream = new FileByteStream(path);
						}
						echoStream.vr(StringUtil2.xW(text));
						echoStream.LB();
						// The stream is closed and released after the last chunk, so the next
						// document opens it again.
						if( last && echoStream != null ) {
							try {
								echoStream.uZ();
							} catch( System.Exception ) {
						
							}
							
							echoStream = null;
						}
					} catch( System.Exception ex ) {
				
						// On any failure the stream is closed and dropped before the error is
						// raised as code 607, so a later write starts with a fresh stream.
						try {
							echoStream.uZ();
						} catch( System.Exception ) {
					
						}
						
						echoStream = null;
						throw new EdiException(607, FormatWithTwoArgs("Failed to write XML to file \"{0}\": {1}.", path,  EdiException.J(ex)));
					}
					
				} else {
					this.outputText.x(text);
				}
				
			}		
		
		    return;
	    }

        public override void OnText(string value) {
            this.DispatchEvent(0, this.GetTokenText(), value, null, null);
		
		    return;
	    }

        /// <summary>
        /// Namespace declarations and ends, entities and parser errors raise no event here, so they
        /// never reach the output.
        /// </summary>
        public override void OnNamespaceDeclaration(string prefix, string uri) {
		
		    return;
	    }

        public override void OnNamespaceEnd(string prefix) {
		
		    return;
	    }

        public override void OnWhitespace(string value) {
            this.DispatchEvent(4, this.GetTokenText(), value, null, null);
		
		    return;
	    }

        public override void OnEntity(string name, TextBuffer2 value) {
		
		    return;
	    }

        public override void OnStartElement(string value, string label, string extra, bool flag) {
            this.DispatchEvent(1, this.GetTokenText(), value, label, extra);
		
		    return;
	    }

        public override void OnEndElement(string value, string label, string extra, bool flag) {
            this.DispatchEvent(2, this.GetTokenText(), value, label, extra);
		
		    return;
	    }

        public override void OnXmlDeclaration(string value) {
            this.DispatchEvent(5, this.GetTokenText(), value, null, null);
		
		    return;
	    }

        public override void OnComment(string value) {
            this.DispatchEvent(3, this.GetTokenText(), value, null, null);
		
		    return;
	    }

        public override void OnEvdeFenSection(string value, string label) {
            this.DispatchEvent(6, this.GetTokenText(), value, label, null);
		
		    return;
	    }

        public override void OnDoctype(string value) {
            this.DispatchEvent(7, this.GetTokenText(), value, null, null);
		
		    return;
	    }

        public override void RaiseError(int code, string message) {
		
		    return;
	    }

	    /// <summary>
	    /// Event codes: 0 text, 1 start element, 2 end element, 3 comment, 4 whitespace, 5 XML
	    /// declaration, 6 OnEvdeFenSection, 7 doctype. This default passes every event on
	    /// unfiltered.
	    /// </summary>
	    protected internal virtual void DispatchEvent(int eventType, string tokenText, string value, string label, string extra) {
		    this.RouteEvent(eventType, tokenText, value, label, extra);
		
		    return;
	    }

	    protected internal virtual void RouteEvent(int eventType, string tokenText, string value, string label, string extra) {
		    // Only tokenText is forwarded. value, label and extra matter only to overrides such as
		    // NamespaceAwareWriter.DispatchEvent.
		    EmitEvent(eventType, tokenText);
		
		    return;
	    }

	    protected internal virtual void AppendChars(char[] chars, int count, bool last) {
            int start = 0;
            // 65279 is the byte order mark U+FEFF, and it is dropped only from the first chunk of
            // a document. Example: a first chunk of 5 characters that starts with it gives start
            // 1, count 4 and charsProcessed 4.
            if( charsProcessed == 0 && count > 0 && chars[0] == 65279 ) {
                start++;
                count--;
            }
            charsProcessed += count;
            this.AppendChars(chars, start, count);
            if( last ) {
                    // The last chunk ends the document, which also resets charsProcessed for the
                    // next one.
                    FinishDocument2();
            }
            return;
	    }

	    protected internal virtual void EmitEvent(int eventType, string text) {
		    WriteOutput(text);
		
		    return;
	    }

	    protected internal virtual void FinishDocument2() {
		    // The unqualified call after this is this class's own GetResolveXPathOnSet, which
		    // closes the output file and zeroes charsProcessed. The listener is fetched through
		    // base.
		    FinishDocument();
		    GetResolveXPathOnSet();
		    IProcessListener listener = base.GetResolveXPathOnSet();
		    // done[0] starts true here, unlike the per-chunk call in WriteOutput, and Iu(false)
		    // follows the final call.
		    if( listener != null && listener.mN() && listener.mt() ) {
			    bool[] done = new bool[2];
			    done[0] = true;
			    listener.Ij("");
			    listener.Kr(-1, 2, done);
			    listener.Iu(false);
		    }
		
		    if( eventSink != null ) {
			    // The sink gets level once per document, after all text.
			    eventSink.Ir(level);
		    }
		    return;
	    }

	    protected internal void GetResolveXPathOnSet() {
		    // Closes the output file if open, ignoring close errors, and zeroes charsProcessed so
		    // the next document is checked for a byte order mark again.
		    if( outputFileStream != null ) {
			    try {
				    outputFileStream.uZ();
			    } catch( System.Exception ) {
		        }
		        outputFileStream = null;
		    }
		
		    charsProcessed = 0;
		    return;
	    }

	    protected internal void WriteOutput(string text) {
		    // Destinations are tried in order: OutputStream alone, otherwise the listener plus
		    // either outputFile or transcript.
		    if( writeEnabled ) {
			    IProcessListener listener;
			    if (OutputStream != null) {
				    try {
					    OutputStream.vr(StringUtil2.xW(text));
					    OutputStream.LB();
				    } catch( System.Exception ex ) {
					    throw new EdiException(607, OnAttributeParsed("Failed to write XML to output stream \"{0}\".", EdiException.J(ex)));
				    }
			        if( keepTranscript ) {
					    transcript.x(text);
				    }
		            // Returning here means eventSink never sees text written to OutputStream.
		            return;
                   }

			    listener = base.GetResolveXPathOnSet();
			    if( listener != null && listener.mN() && listener.mt() ) {
					bool[] done = new bool[2];
					done[0] = false;
					listener.Ij(text);
					listener.Kr(-1, 2, done);
				}

			    if( outputFile.k() > 0 ) {
				    // The existing-file check runs only before the stream is opened, so later
				    // chunks of the same document skip it.
				    if( outputFileStream == null && !IsAtEnd() && new TempFile(outputFile.f()).w() ) {
                        throw new EdiException(111, "OutputFile already exists and Overwrite is False.");
                    }

                    try {
                            if( outputFileStream == null ) {
                                outputFileStream = new FileByteStream(outputFile.f());
                            }
                            outputFileStream.vr(StringUtil2.xW(text));
                            outputFileStream.LB();
                        } catch( System.Exception ex ) {
                            // Closes and releases the failed stream before raising the error.
                            GetResolveXPathOnSet();
                            throw new EdiException(607, FormatWithTwoArgs("Failed to write XML to file \"{0}\": {1}.", outputFile.f(), EdiException.J(ex)));
                        }
                        if( keepTranscript ) {
                            transcript.x(text);
                        }
                    }
                    else {
                        // Without an outputFile, text goes to transcript whatever keepTranscript
                        // holds.
                        transcript.x(text);
                        }
                }
                // Runs even when writeEnabled is false.
                if( eventSink != null ) {
			        eventSink.vt(level, text);
		        }
		        return;
	    }
    }
}
