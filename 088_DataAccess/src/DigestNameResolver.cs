/*
 * Maps XML signature and encryption algorithm URIs to short names and back, and supplies string,
 * tokenizing and reporting helpers to the writer classes that derive from it. Each mapping method
 * tests its input against the known values in turn through MatchesPattern and stops at the first
 * hit. Most text helpers load the shared scratch buffer and return its content, so each call
 * overwrites what the previous helper left there. Messages go through Reporter, which stays null
 * until SetReporter is called, and Report drops them while it is null.
 */
using DataAccess;
using System;
namespace DataAccess {
    internal partial class DigestNameResolver : XmlTextParser {
	    /// <summary>
	    /// Receiver for Report. Both constructors set it to null, and the StreamingXmlWriter reset
	    /// clears it again, so a listener has to be attached after construction and after every
	    /// reset.
	    /// </summary>
	    protected internal IProcessListener Reporter;

	    ///<summary>
	    ///String builder member variable for temporary use within methods. 
	    ///</summary>	
	    ByteBuffer2 scratch = new ByteBuffer2();

        /// <summary>
        /// Return buffer for the prefix lookups in NamespaceAwareWriter; each lookup calls l() on
        /// it first and returns its text whether or not a scope supplied a value.
        /// </summary>
        protected internal ByteBuffer2 InputBuffer2 = new ByteBuffer2();

        protected internal ByteBuffer2 OutputFilePath = new ByteBuffer2();

	    ///<summary>
	    ///Creates a new instance with default values. 
	    ///</summary>	
	    public DigestNameResolver() : base(null, new object()) {
		    Reporter = null;
	    }
	    ///<summary>
	    ///Creates a new instance based on the provided values. 
	    ///</summary>	
	    public DigestNameResolver(object first, object second) : base(first, second) {
		    Reporter = null;
	    }

	    ///<summary>
	    ///Convert from XML to DSIG encoding list
	    ///</summary>	
	    public void MapTransform(string uri, ByteBuffer2 result) {
		    // The transform URIs are tested in this order, and the first one MatchesPattern
		    // accepts writes its short name and ends the method. A URI that matches none of them
		    // is handed to result.M itself, so unknown transforms pass through.
		    if( MatchesPattern(uri, "http://www.w3.org/2000/09/xmldsig#enveloped-signature") ) {
				result.M("ENVELOPED");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2000/09/xmldsig#base64") ) {
				result.M("BASE64");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315") ) {
				result.M("C14N");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments") ) {
				result.M("C14N_COMMENTS");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2006/12/xml-c14n11") ) {
				result.M("C14N11");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments") ) {
				result.M("C14N11_COMMENTS");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/10/xml-exc-c14n#") ) {
				result.M("EXC_C14N");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments") ) {
				result.M("EXC_C14N_COMMENTS");
				return;
			}

			        // default
			result.M(uri);
		
		    return;
	    }

	    ///<summary>
	    ///Convert from XML to DSIG encoding hash method
	    ///</summary>	
	    public void MapDigestMethod(string uri, ByteBuffer2 result) {
		    // Only these five digest URIs produce a name. For any other URI result is never
		    // touched, so the caller sees whatever the buffer held before the call.
		    if( MatchesPattern(uri, "http://www.w3.org/2000/09/xmldsig#sha1") ) {
				result.M("SHA1");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmldsig-more#sha224") ) {
				result.M("SHA224");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#sha256") ) {
				result.M("SHA256");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmldsig-more#sha384") ) {
				result.M("SHA384");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#sha512") ) {
				result.M("SHA512");
				return;
			}

		
		    return;
	    }

	    ///<summary>
	    ///Convert from XML to DSIG encoding MGF1 mask generation function
	    ///</summary>	
	    public void MapMaskGenerator(string uri, ByteBuffer2 result) {
		    // The MGF1 URIs map to the bare hash name. For example, #mgf1sha256 yields SHA256, the
		    // same name MapDigestMethod gives for the xmlenc#sha256 URI. Unmatched URIs leave
		    // result untouched.
		    if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha1") ) {
				result.M("SHA1");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha224") ) {
				result.M("SHA224");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha256") ) {
				result.M("SHA256");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha384") ) {
				result.M("SHA384");
				return;
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha512") ) {
				result.M("SHA512");
				return;
			}

		
		    return;
	    }

	    ///<summary>
	    ///Convert from DSIG to XML encoding hash method
	    ///</summary>	
	    public void MapDigestName(string name, ByteBuffer2 result) {
		    // Runs the opposite way to MapDigestMethod, from a short name to a URI. Names outside
		    // the six listed leave result untouched.
		    if( MatchesPattern(name, "SHA1") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "SHA224") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "SHA256") ) {
				result.M("http://www.w3.org/2001/04/xmlenc#sha256");
				return;
			}
			if( MatchesPattern(name, "SHA384") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "SHA512") ) {
				result.M("http://www.w3.org/2001/04/xmlenc#sha512");
				return;
			}
			if( MatchesPattern(name, "MD5") ) {
				result.M("");
				return;
			}

		
		    return;
	    }

	    ///<summary>
	    ///Convert from DSIG to XML encoding signature method
	    ///</summary>	
	    public void MapSignatureMethod(string name, ByteBuffer2 result) {
		    // Names are tested in this order and the first match ends the method. Any other name
		    // leaves result untouched.
		    if( MatchesPattern(name, "RSA-SHA1") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "RSA-SHA224") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "RSA-SHA256") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "RSA-SHA384") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "RSA-SHA512") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "RSA-MD5") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "DSA-SHA1") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "HMAC-SHA1") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "ECDSA-SHA1") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "ECDSA-SHA224") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "ECDSA-SHA256") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "ECDSA-SHA384") ) {
				result.M("");
				return;
			}
			if( MatchesPattern(name, "ECDSA-SHA512") ) {
				result.M("");
				return;
			}

		
		    return;
	    }

        ///<summary>
        ///Convert from XML to DSIG encoding encryption method
        ///</summary>	
        public string GetEncryptionAlgorithm(string uri) {
		    // Returns the name directly instead of writing to a buffer. A URI matching none of the
		    // eight entries falls through to the same value as the triple-DES URI.
		    if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc") ) {
				return "3DES";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#aes128-cbc") ) {
				return "AES128";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#aes192-cbc") ) {
				return "AES192";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#aes256-cbc") ) {
				return "AES256";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2001/04/xmlenc#des-cbc") ) {
				return "DES";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#aes128-gcm") ) {
				return "AES128GCM";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#aes192-gcm") ) {
				return "AES192GCM";
			}
			if( MatchesPattern(uri, "http://www.w3.org/2009/xmlenc11#aes256-gcm") ) {
				return "AES256GCM";
			}

			          // default
			return "3DES";
		
        }

	    ///<summary>
	    ///Split a key path
	    ///</summary>	
	    public void SplitAtColon(string path, ByteBuffer2 prefix, ByteBuffer2 localName) {
		    // Both buffers are loaded with the full path before the colon search. The branches
		    // cover a positive result from uC, a result of zero, and anything below zero. In the
		    // last case only prefix.l() runs, so localName is left as loaded.
		    localName.M(path);
			prefix.M(path);
			int colon = localName.uC(":");
			if( colon > 0 ) {
				localName.S(colon+1);
				prefix.h(0,  colon);
				return;
			}
			if( colon == 0 ) {
				localName.S(1);
				prefix.l();
				return;
			}
			prefix.l();
		
		    return;
	    }

	    /// <summary>
	    /// tokens.i() runs before tokenizing. Each piece from the tokenizer then goes through
	    /// token.q() and the k() test, and only pieces that pass are added. ParseRules calls this
	    /// with a comma as the separator.
	    /// </summary>
	    public void AddTokens(string text, string separators, StringList tokens) {
            ByteBuffer2 token = new ByteBuffer2();
			XmlTokenizer tokenizer = new XmlTokenizer();
			tokens.i();
			tokenizer.f(text, separators);
			while( tokenizer.q() ) {
				token.M(tokenizer.V());
				token.q();
				if( token.k() > 0 ) {
					tokens.f(token.f());
				}
			}
		
		    return;
	    }


	    /// <summary>
	    /// Static and built on a fresh buffer, so the mapping methods can call it without
	    /// disturbing scratch. The comparison itself is whatever ByteBuffer2.Y does.
	    /// </summary>
	    public static bool MatchesPattern(string value, string pattern) {
            ByteBuffer2 buffer = new ByteBuffer2();
		    buffer.M(value);
		    return buffer.Y(pattern);
	    }

        /// <summary>
        /// Also uses its own buffer, so scratch is left alone.
        /// </summary>
        public bool ContainsText(string value, string pattern) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.M(value);
            return buffer.k(pattern);
		
        }

        /// <summary>
        /// Unlike MatchesPattern, this reuses scratch. InitScope calls it once per attribute to
        /// decide whether the attribute becomes a primary or an alternate entry.
        /// </summary>
        public bool IsMatch(string value, string pattern) {
		    scratch.M(value);
		    return scratch.uq(pattern);
		
        }

	    ///<summary>
	    ///Replace instances of the format string in inString with insertString
	    ///</summary>	
	    public string OnAttributeParsed(string format, string value) {
		    // WriteOutput uses this for its single-argument error message, and FormatInt routes
		    // through it. The result is read from scratch at once because the next scratch helper
		    // reloads the buffer.
		    scratch.M(format);
				scratch.q("{0}",  value);
			return scratch.f();
	    }

	    ///<summary>
	    ///Replace instances of the format string in inString with insertString
	    ///</summary>	
	    public string FormatWithTwoArgs(string format, string first, string second) {
		    // {0} is handled before {1} on the same buffer. WriteToFile and WriteOutput pass the
		    // file path as first and the exception text as second.
		    scratch.M(format);
			scratch.q("{0}",  first);
				scratch.q("{1}",  second);
			return scratch.f();
	    }

        public string AppendText(string text, string suffix) {
		    scratch.M(text);
			scratch.x(suffix);
			return scratch.f();
		
        }

	    public string TrimTo(string text, int length) {
		    scratch.M(text);
			if( length >= scratch.k() ) {
				scratch.l();
			} else {
				scratch.S(length);
			}
			
			return scratch.f();
	    }

	    public string Substring(string text, int start, int end) {
		    scratch.M(text);
			scratch.h(start, end);
			return scratch.f();
	    }

	    ///<summary>
	    ///Replace instances of the format string in inString with insertint
	    ///</summary>	
	    public string FormatInt(string format, int value) {
		    ByteBuffer2 number = new ByteBuffer2();
			number.R(value);
			return OnAttributeParsed(format, number.f());
	    }

	    public int FindFromIndex(string text, string search, int start) {
		    scratch.M(text);
			return scratch.k(search, start);
	    }

        /// <summary>
        /// Returns Reporter. StreamingXmlWriter declares a parameterless void method with the same
        /// name that hides this one, so code there reaches the listener through base.
        /// </summary>
        public IProcessListener GetResolveXPathOnSet() {
		    return Reporter;
	    }

	    public void SetReporter(IProcessListener listener) {
		    Reporter = listener;
	    }

	    public void Report(string message, int level) {
			// With no Reporter set, the message is dropped without error. OnPrologText sends level
			// 2 and ReportError sends level 3.
			if( Reporter != null ) {
				Reporter.vB(message,  level);
			}
		
		    return;
	    }

	    public void OnPrologText(string message) {
		    Report(message, 2);
		
		    return;
	    }

	    public void ReportError(string message) {
		    Report(message, 3);
		
		    return;
	    }

	    public void SkipTo(DigestState state, int target) {
		    if( state.R() == target ) {
				state.o();
			} else {
				state.Pv(target);
			}
			
		
		    return;
	    }
    }
}
