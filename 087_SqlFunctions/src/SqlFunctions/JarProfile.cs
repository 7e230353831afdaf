using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// Jar profile provider
    ///</summary>
    internal class JarProfile : IDiagnostics
    {
        //Profile location
        private string location;
        private string cacheFile;
        private ItemList<string> profiles;
        private TypedHashtable<string, string> attributes;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public JarProfile(string path)
        {
            location = path;
        }

        /// <summary>
        /// Returns list of available profile files from profile archive.
        /// </summary>
        /// <returns>List of available profile files.</returns>
        public ItemList<string> GetKeys()
        {
            if (profiles == null)
            {
                JarExtractor jarfile = new JarExtractor();
                try
                {
                    jarfile.OpenStream(OpenPackageStream());
                    jarfile.ReadEntries();
                    profiles = jarfile.GetSignatureBlockNames();
                }
                finally
                {
                    try
                    {
                        jarfile.CloseStream();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return profiles;
        }

        /// <summary>
        /// Returns a hashtable which contains all the attributes defined in the the manifest file of the profile archive.
        /// </summary>
        /// <returns>Hashtable with profile attributes.</returns>
        public TypedHashtable<string, string> GetPairs()
        {
            if (attributes == null)
            {
                JarExtractor jarfile = new JarExtractor();
                try
                {
                    jarfile.OpenStream(OpenPackageStream());
                    jarfile.ReadEntries();
                    string manifest = jarfile.GetManifest();
                    if (StringUtil2.ge(manifest))
                    {
                        attributes = new TypedHashtable<string, string>();
                        return attributes;
                    }
                    jarfile.ExtractAll(manifest);
                    byte[] content = jarfile.GetFileBytes(manifest);
                    attributes = ParseManifest(content);
                }
                finally
                {
                    try
                    {
                        jarfile.CloseStream();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return attributes;
        }

        /// <summary>
        /// This method returns the digital signature.
        /// </summary>
        /// <param name="context">True if the profile is the context profile.</param>
        /// <returns>Digital signature.</returns>
        public string Describe(bool context)
        {
            string result;
            JarExtractor jarfile = new JarExtractor();
            try
            {
                jarfile.OpenStream(OpenPackageStream());
                jarfile.ReadEntries();
                string signame = jarfile.GetSignatureBlock();
                if (!StringUtil2.ge(signame))
                {
                    if (context)
                    {
                        string manifest = jarfile.GetSignatureFileName();
                        if (StringUtil2.ge(manifest))
                        {
                            throw ErrorFactory2.d("JarProfile", "Unable to find the signature file in the profile archive.", Array.Empty<object>());
                        }
                        jarfile.ExtractAll(manifest + "|" + signame);
                        byte[] mfile = jarfile.GetFileBytes(manifest);
                        byte[] signature = jarfile.GetFileBytes(signame);
                        if ((mfile == null) || (signature == null))
                        {
                            throw ErrorFactory2.d("JarProfile", "Unable to find the signature file or digital signature in the profile archive.", Array.Empty<object>());
                        }
                        return VerifySignature(mfile, signature);
                    }
                    jarfile.ExtractAll(signame);
                    byte[] block = jarfile.GetFileBytes(signame);
                    if (block == null)
                    {
                        throw ErrorFactory2.d("JarProfile", "Unable to read the digital signature file.", Array.Empty<object>());
                    }
                    return VerifySignature(null, block);
                }
                result = null;
            }
            finally
            {
                try
                {
                    jarfile.CloseStream();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the requested profile file.
        /// </summary>
        /// <param name="name">Name of the file to process.</param>
        /// <param name="verify">Verify the digital signature.</param>
        public string Format(string name, bool verify)
        {
            if (StringUtil2.ge(name))
            {
                throw ErrorFactory2.d("JarProfile", "The profile name is empty.", Array.Empty<object>());
            }
            JarExtractor jarfile = new JarExtractor();
            try
            {
                jarfile.OpenStream(OpenPackageStream());
                byte[] data;
                string signame = null;
                if (verify)
                {
                    jarfile.ReadEntries();
                    signame = jarfile.GetSignatureBlock();
                }
                if (!StringUtil2.ge(signame))
                {
                    string mfilename = jarfile.GetSignatureFileName();
                    string manifestname = jarfile.GetManifest();
                    if (StringUtil2.ge(mfilename) || StringUtil2.ge(manifestname))
                    {
                        throw ErrorFactory2.d("JarProfile", "Unable to find the signature file or manifest in the profile archive.", Array.Empty<object>());
                    }
                    jarfile.ExtractAll(StringUtil2.QG("{0}|{1}|{2}|{3}", new string[] { name, signame, mfilename, manifestname }));
                    byte[] signature = jarfile.GetFileBytes(signame);
                    byte[] mfile = jarfile.GetFileBytes(mfilename);
                    byte[] manifest = jarfile.GetFileBytes(manifestname);
                    if ((signature == null) || (mfile == null) || (manifest == null))
                    {
                        throw ErrorFactory2.d("JarProfile", "Unable to find the signature file, digital signature or manifest file in the profile archive.", Array.Empty<object>());
                    }
                    if (!VerifySignatureFile(mfile, signature))
                    {
                        throw ErrorFactory2.d("JarProfile", "Invalid signature digest for .SF file.", Array.Empty<object>());
                    }
                    if (!VerifyManifest(manifest, mfile))
                    {
                        throw ErrorFactory2.d("JarProfile", "Invalid signature digest for .MF file.", Array.Empty<object>());
                    }
                    data = jarfile.GetFileBytes(name);
                    if (data == null)
                    {
                        throw ErrorFactory2.d("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[] { name });
                    }
                    if (!VerifyProfileDigest(name, data, mfile, manifest))
                    {
                        throw ErrorFactory2.d("JarProfile", "Invalid signature digest for '{0}' file.", new object[] { name });
                    }
                    if (attributes == null)
                    {
                        attributes = ParseManifest(manifest);
                    }
                }
                else
                {
                    jarfile.ExtractAll(name);
                    data = jarfile.GetFileBytes(name);
                }
                if (data == null)
                {
                    throw ErrorFactory2.d("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[] { name });
                }
                return StringUtil2.QQ(data, "utf-8");
            }
            finally
            {
                try
                {
                    jarfile.CloseStream();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// This method releases cached resources of the profile archive.
        /// </summary>
        public void Dump()
        {
            if (cacheFile != null)
            {
                try
                {
                    StringUtil2.gg(cacheFile);
                }
                catch (Exception)
                {
                }
                cacheFile = null;
            }
        }

        #region internal

        #region Manifest

        /// <summary>
        /// This method reads the contents of manifest file and
        /// returns a list of name-value pairs.
        /// </summary>
        /// <param name="filearray">Array which contains text from manifest file.</param>
        /// <returns>List of name-value pairs.</returns>
        private TypedHashtable<string, string> ParseManifest(byte[] filearray)
        {
            AttributeReader manifest = new AttributeReader(filearray);
            TypedHashtable<string, string> attribs = new TypedHashtable<string, string>();
            while (manifest.ReadNext())
            {
                if (StringUtil2.ch("NAME", manifest.GetName()))
                {
                    break;
                }
                attribs.Put(manifest.GetName(), manifest.GetValue());
            }
            return attribs;
        }

        #endregion

        #region Stream methods

        /// <summary>
        /// Creates file or memory stream.
        /// </summary>
        private DataStream OpenPackageStream()
        {
            string file = location;
            if (StringUtil2.ge(file))
            {
                throw ErrorFactory2.d("JarProfile", "Unable to open profile package, the 'Location' property is required.", Array.Empty<object>());
            }
            bool iurl = false;
            try
            {
                Uri url = new Uri(file);
                iurl = StringUtil2.w(url.Scheme, "http", true);
            }
            catch (Exception)
            {
            }
            if (iurl)
            {
                if (StringUtil2.ge(cacheFile))
                {
                    lock (this)
                    {
                        if (StringUtil2.ge(cacheFile))
                        {
                            Hash128Accumulator uru = new Hash128Accumulator();
                            uru.WriteString(location);
                            string caches = StringUtil2.k(Path.GetTempPath(), uru.ComputeHashString());
                            if (StringUtil2.e(caches))
                            {
                                StringUtil2.gg(caches);
                            }
                            DataStream source = null;
                            DataStream stream = null;
                            try
                            {
                                source = (DataStream)new HttpFileService().hl(file, "r", false);
                                stream = (DataStream)SecureFile.OpenFileForWrite(ProtectionContext.Disabled, caches, 2, true);
                                int cnt;
                                byte[] bytes = new byte[10 * 1024];
                                while ((cnt = source.a(bytes, 0, 10 * 1024)) > 0)
                                {
                                    stream.e(bytes, 0, cnt);
                                }
                                cacheFile = caches;
                            }
                            catch (Exception exc)
                            {
                                try
                                {
                                    StringUtil2.gg(caches);
                                }
                                catch (Exception)
                                {
                                }
                                throw exc;
                            }
                            finally
                            {
                                if (source != null)
                                {
                                    try
                                    {
                                        source.lI();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                if (stream != null)
                                {
                                    try
                                    {
                                        stream.lI();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                file = cacheFile;
            }
            return (DataStream)new FileServiceRouter(null).OpenStream(file, "r", false);
        }

        #endregion

        /// <summary>
        /// This method calls JarOps to verify message signature.
        /// </summary>
        private string VerifySignature(byte[] mfile, byte[] key)
        {
            if (mfile == null)
            {
                //verify general signature
                CertificateManager op = new CertificateManager();
                return op.X("SignerCertsThumbprint=" + StringUtil2.oY(key));
            }
            else
            {
                //verify profile signature
                CertificateManager op = new CertificateManager();
                op.X("VerifyMessageSignature=" + StringUtil2.oY(mfile) + "," + StringUtil2.oY(key));
                return op.X();
            }
        }

        /// <summary>
        /// This method calls JarOps to verify message signature.
        /// </summary>
        private bool VerifySignatureFile(byte[] source, byte[] signature)
        {
            CertificateManager op = new CertificateManager();
            op.X("VerifyMessageSignature=" + StringUtil2.oY(source) + "," + StringUtil2.oY(signature));
            return true;
        }

        /// <summary>
        /// Verifies .MF file.
        /// </summary>
        private bool VerifyManifest(byte[] manifest, byte[] sign)
        {
            string algorithm = null;
            string hash64 = null;
            AttributeReader hashlist = new AttributeReader(sign);
            while (hashlist.ReadNext())
            {
                if (StringUtil2.k(hashlist.GetName(), "-DIGEST-MANIFEST", true))
                {
                    algorithm = hashlist.GetName();
                    hash64 = hashlist.GetValue();
                    break;
                }
            }
            if (StringUtil2.ge(algorithm) || StringUtil2.ge(hash64))
            {
                throw ErrorFactory2.d("JarProfile", "Unable to find the 'DIGEST-MANIFEST' attribute in .SF file.", Array.Empty<object>());
            }
            byte[] hash = StringUtil2.oR(hash64);
            DigestEntry attrs = new DigestEntry();
            attrs.Algorithm = algorithm;
            attrs.Digest = hash;
            return VerifyDigest(attrs, manifest);
        }

        /// <summary>
        /// Verifies '.MF' profile hash.
        /// </summary>
        private bool VerifyProfileDigest(string name, byte[] content, byte[] profiles, byte[] manifest)
        {
            DigestEntry attribs = GetManifestEntry(name, manifest, profiles);
            if ((attribs != null) && (attribs.Algorithm != null) && (attribs.Digest != null))
            {
                return VerifyDigest(attribs, content);
            }
            throw ErrorFactory2.d("JarProfile", "Unable to find the '{0}' digest in the .MF file", new object[] { name });
        }

        /// <summary>
        /// Verifies hash value.
        /// </summary>
        private bool VerifyDigest(DigestEntry attribs, byte[] content)
        {
            DigestCalculator digest = new DigestCalculator();
            /* Begin If Statement */
            if (StringUtil2.w(attribs.Algorithm, "SHA1", true))
            {
                digest.c(0);
            }
            else
            {
                /* Begin Else-If Statement */
                if (StringUtil2.w(attribs.Algorithm, "SHA-256", true))
                {
                    digest.c(2);
                }
                else
                {
                    throw ErrorFactory2.d("JarProfile", "Unsupported algorithm '{0}'.", new object[] { attribs.Algorithm });
                }
            }
            /* End If Statement */
            digest.a(content, 0, content.Length);
            digest.T(false);
            digest.i();
            byte[] hash = digest.m();
            return ArraysEqual(attribs.Digest, hash);
        }

        /// <summary>
        /// Returns attributes for the specified file from manifest file.
        /// </summary>
        private DigestEntry GetManifestEntry(string name, byte[] manifest, byte[] profilelist)
        {
            byte[] file = ExtractSection(manifest, name);
            if (file == null)
            {
                throw ErrorFactory2.d("JarProfile", "Unable to find the '{0}' digest in the .MF file", new object[] { name });
            }
            DigestEntry requested = FindSignatureEntry(name, profilelist);
            if ((requested != null) && (requested.Algorithm != null) && (requested.Digest != null))
            {
                if (!VerifyDigest(requested, file))
                {
                    throw ErrorFactory2.d("JarProfile", "Invalid signature file digest.", Array.Empty<object>());
                }
                return FindManifestEntry(name, manifest);
            }
            throw ErrorFactory2.d("JarProfile", "Unable find the '{0}' digest in the .SF file.", new object[] { name });
        }

        /// <summary>
        /// Returns attributes for the specified file from profile list.
        /// </summary>
        private DigestEntry FindSignatureEntry(string name, byte[] profilelist)
        {
            AttributeReader hashlist = new AttributeReader(profilelist);
            while (hashlist.ReadNext())
            {
                if (StringUtil2.ch(hashlist.GetValue(), name))
                {
                    if (!hashlist.ReadNext())
                    {
                        break;
                    }
                    return new DigestEntry() { Algorithm = hashlist.GetName(), Digest = StringUtil2.oR(hashlist.GetValue()) };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns attributes for the specified file from manifest file.
        /// </summary>
        private DigestEntry FindManifestEntry(string name, byte[] manifest)
        {
            AttributeReader hashlist = new AttributeReader(manifest);
            while (hashlist.ReadNext())
            {
                if (StringUtil2.ch(hashlist.GetValue(), name))
                {
                    if (!hashlist.ReadNext())
                    {
                        break;
                    }
                    return new DigestEntry() { Algorithm = hashlist.GetName(), Digest = StringUtil2.oR(hashlist.GetValue()) };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns data for the specified file.
        /// </summary>
        private byte[] ExtractSection(byte[] data, string name)
        {
            int index = IndexOfIgnoreCase(data, StringUtil2.QS(name, "utf-8"));
            /* Begin If Statement */
            if (index > -1)
            {
                int start = LineStart(data, index);
                int end = SectionEnd(data, index);
                /* Begin If Statement */
                if (end <= -1)
                {
                    return null;
                }
                byte[] result = new byte[end + 1 - start];
                SystemHelpers.CopyArray(data, start, result, 0, result.Length);
                return result;
            }
            /* End If Statement */
            return null;
        }

        /// <summary>
        /// Returns beginning of the line.
        /// </summary>
        private static int LineStart(byte[] data, int start)
        {
            /* Begin For Statement */
            for (int i = start; i > -1; i--)
            {
                byte chr = data[i];
                /* Begin If Statement */
                if (chr == '\r' || chr == '\n')
                {
                    return i + 1;
                }
                /* End If Statement */
            }
            /* End For Statement */
            return 0;
        }

        /// <summary>
        /// Returns end of the next two lines.
        /// </summary>
        private static int SectionEnd(byte[] data, int start)
        {
            int index = LineEnd(data, start);
            /* Begin While Statement */
            while (index != -1)
            {
                if ((index + 1) >= data.Length)
                {
                    break;
                }
                byte chr = data[index + 1];
                index = LineEnd(data, index + 1);
                if (chr == '\r' || chr == '\n')
                {
                    break;
                }
            }
            /* End While Statement */
            return index;
        }

        /// <summary>
        /// Returns the end of the first invisible character.
        /// </summary>
        private static int LineEnd(byte[] data, int start)
        {
            /* Begin For Statement */
            for (int i = start; i < data.Length; i++)
            {
                byte chr = data[i];
                /* Begin If Statement */
                if (chr == '\n')
                {
                    return i;
                }
                if (chr == '\r')
                {
                    /* Begin If Statement */
                    if (((i + 1) < data.Length) && (data[i + 1] == '\n'))
                    {
                        return i + 1;
                    }
                    return i;
                }
                /* End If Statement */
            }
            /* End For Statement */
            return -1;
        }

        /// <summary>
        /// Returns index of (char)key in (char)src.
        /// </summary>
        private static int IndexOfIgnoreCase(byte[] src, byte[] key)
        {
            if (src == null || key == null)
            {
                return -1;
            }
            if (src.Length < key.Length)
            {
                return -1;
            }
            /* Begin For Statement */
            for (int s = 0; s < src.Length; s++)
            {
                int k = 0;
                /* Begin For Statement */
                for (; k < key.Length; k++)
                {
                    /* Begin If Statement */
                    if ((s + k) >= src.Length)
                    {
                        return -1;
                    }
                    if (src[s + k] != key[k])
                    {
                        byte lower = src[s + k];
                        /* Begin If Statement */
                        if ('a' <= lower && lower <= 'z')
                        {
                            if ((byte)((char)(lower - 'a' + 'A')) != key[k])
                            {
                                break;
                            }
                        }
                        else
                        {
                            /* Begin Else-If Statement */
                            if ('A' <= lower && lower <= 'Z')
                            {
                                if ((byte)((char)(lower - 'A' + 'a')) != key[k])
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                            /* End Else-If Statement */
                        }
                        /* End If Statement */
                    }
                    /* End If Statement */
                }
                /* End For Statement */
                if (k == key.Length)
                {
                    return s;
                }
            }
            /* End For Statement */
            return -1;
        }

        /// <summary>
        /// Compares two arrays.
        /// </summary>
        private static bool ArraysEqual(byte[] one, byte[] other)
        {
            /* Begin If Statement */
            if (one == null && other == null)
            {
                return true;
            }
            if (one == null || other == null)
            {
                return false;
            }
            if (one.Length != other.Length)
            {
                return false;
            }
            /* End If Statement */
            /* Begin For Statement */
            for (int i = 0; i < one.Length; i++)
            {
                if (one[i] != other[i])
                {
                    return false;
                }
            }
            /* End For Statement */
            return true;
        }

        #region Processing

        /// <summary>
        /// This class is a inner class used to read the data from a profile archive.
        /// </summary>
        internal sealed class JarExtractor : JarArchiveEvents
        {
            /// <summary>
            /// List of available profiles.
            /// </summary>
            private ItemList<string> list;
            /// <summary>
            /// Name of the signature block file.
            /// </summary>
            private string mfilename;
            /// <summary>
            /// Name of the signature file.
            /// </summary>
            private string signame;
            /// <summary>
            /// Name of the manifest file.
            /// </summary>
            private string manifestname;
            /// <summary>
            /// List of extracted files.
            /// </summary>
            private TypedHashtable<string, byte[]> files;
            /// <summary>
            /// Current file output.
            /// </summary>
            private ByteWriter output;
            /// <summary>
            /// Name of the current file.
            /// </summary>
            private string curname;
            /// <summary>
            /// Exception caught during extraction.
            /// </summary>
            private Exception exception;
            /// <summary>
            /// Output stream of the archive.
            /// </summary>
            private DataStream stream;
            /// <summary>
            /// An instance of the toolkit.
            /// </summary>
            private JarArchiveReader toolkit;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public JarExtractor()
            {
                files = new TypedHashtable<string, byte[]>();
            }

            /// <summary>
            /// Initializes the file.
            /// </summary>
            public void OpenStream(DataStream o)
            {
                /* Begin If Statement */
                if (toolkit == null)
                {
                    toolkit = new JarArchiveReader(this, this);
                    toolkit.NF(o);
                    stream = o;
                }
                /* End If Statement */
            }

            /// <summary>
            /// Release opened resources.
            /// </summary>
            public void CloseStream()
            {
                /* Begin If Statement */
                if (toolkit != null)
                {
                    toolkit.Dispose();
                }
                /* End If Statement */
                /* Begin If Statement */
                if (stream != null)
                {
                    stream.lI();
                }
                /* End If Statement */
            }

            /// <summary>
            /// Reads the manifest file from jar file.
            /// </summary>
            public void ReadEntries()
            {
                /* Begin If Statement */
                if (this.list == null)
                {
                    this.list = new ItemList<string>();
                    toolkit.Y();
                    int idx = toolkit.j();
                    /* Begin For Statement */
                    for (int s = 0; s < idx; s++)
                    {
                        string file = toolkit.NK(s);
                        string filename = StringUtil2.gh(file);
                        /* Begin If Statement */
                        if (StringUtil2.ge(filename) || StringUtil2.ch("\\", filename) || StringUtil2.ch("/", filename))
                        {
                            if (StringUtil2.k(file, ".rsd", true) || StringUtil2.k(file, ".mirorel", true))
                            {
                                this.list.Add(toolkit.NK(s));
                            }
                        }
                        else
                        {
                            if (StringUtil2.ch("META-INF", filename))
                            {
                                if (StringUtil2.k(file, ".sf", true))
                                {
                                    signame = toolkit.NK(s);
                                }
                                else
                                {
                                    /* Begin Else-If Statement */
                                    if (StringUtil2.k(file, ".rsa", true))
                                    {
                                        mfilename = toolkit.NK(s);
                                    }
                                    else
                                    {
                                        /* Begin Else-If Statement */
                                        if (StringUtil2.k(file, ".dsa", true))
                                        {
                                            mfilename = toolkit.NK(s);
                                        }
                                        else
                                        {
                                            if (StringUtil2.k(file, ".mf", true))
                                            {
                                                manifestname = toolkit.NK(s);
                                            }
                                        }
                                        /* End Else-If Statement */
                                    }
                                    /* End Else-If Statement */
                                }
                            }
                        }
                        /* End If Statement */
                    }
                    /* End For Statement */
                }
                /* End If Statement */
            }

            /// <summary>
            /// Extracts the profile archive and reads all the files in memory.
            /// </summary>
            public void ExtractAll(string extractto)
            {
                /* Begin If Statement */
                if (!StringUtil2.ge(extractto))
                {
                    toolkit.ND("writetoprogressevent=true");
                    toolkit.ND("WriteToFile=false");
                    toolkit.Nt(extractto);
                    /* Begin If Statement */
                    if (exception != null)
                    {
                        throw ErrorFactory2.c("JarProfile", "Unable to extract the files", exception, Array.Empty<object>());
                    }
                    /* End If Statement */
                }
                /* End If Statement */
            }

            /// <summary>
            /// Returns list of available profiles.
            /// </summary>
            public ItemList<string> GetSignatureBlockNames()
            {
                return this.list;
            }

            /// <summary>
            /// Returns the name of the signature block file.
            /// </summary>
            public string GetSignatureBlock()
            {
                return mfilename;
            }

            /// <summary>
            /// Returns the name of the signature file.
            /// </summary>
            public string GetSignatureFileName()
            {
                return signame;
            }

            /// <summary>
            /// Returns name of the manifest file.
            /// </summary>
            public string GetManifest()
            {
                return manifestname;
            }

            /// <summary>
            /// Reads the content of the specified file.
            /// </summary>
            public byte[] GetFileBytes(string name)
            {
                /* Begin If Statement */
                if (!StringUtil2.ge(name))
                {
                    string file = name.ToUpper();
                    /* Begin If Statement */
                    if (files.ContainsKey(file))
                    {
                        return files.Get(file);
                    }
                    /* End If Statement */
                }
                /* End If Statement */
                return null;
            }

            #region JarArchiveEvents

            /// <summary>
            /// Called by the archive toolkit.
            /// </summary>
            public void OnWriteData(byte[] buffer, string name, long offset, int updatecount)
            {
                this.curname = name;
                try
                {
                    output.u(buffer);
                }
                catch (Exception exc)
                {
                    exception = exc;
                }
            }

            /// <summary>
            /// Called by the archive toolkit.
            /// </summary>
            public void OnError(string message, int severity, int type, string objid, bool[] cancel)
            {
                /* Begin If Statement */
                if (exception == null)
                {
                    exception = new Exception(StringUtil2.QG("Unable to extract '{0}' file. Error[{1}]: {2}.", new string[] { objid, severity.ToString(), message }));
                }
                /* End If Statement */
            }

            /// <summary>
            /// Called by the archive toolkit.
            /// </summary>
            public void OnFilesBegin(string[] modfiles, bool[] ok)
            {
            }

            /// <summary>
            /// Called by the archive toolkit.
            /// </summary>
            public void OnFileStart(int stype, bool[] cancel)
            {
                this.curname = null;
                output = new ByteWriter();
            }

            /// <summary>
            /// Called by the archive toolkit.
            /// </summary>
            public void OnFileEnd(int stype)
            {
                /* Begin If Statement */
                if (!StringUtil2.ge(curname))
                {
                    files.Put(curname.ToUpper(), output.Y());
                }
                /* End If Statement */
                curname = null;
                output = null;
            }
            #endregion
        }

        #endregion

        #region Custom Parsing

        /// <summary>
        /// This class is a inner class also used to read the data from a profile archive.
        /// This is used to read the manifest file.
        /// </summary>
        internal sealed class AttributeReader
        {
            /// <summary>
            /// Byte array for decoding.
            /// </summary>
            private byte[] data;
            /// <summary>
            /// Current location within the byte array.
            /// </summary>
            private int index;
            /// <summary>
            /// The name of the pair.
            /// </summary>
            private string name;
            /// <summary>
            /// The value of the pair.
            /// </summary>
            private string value;
            /// <summary>
            /// Represents the current pair.
            /// </summary>
            private ByteWriter chrbuf;

            /// <summary>
            /// Creates the instance.
            /// </summary>
            public AttributeReader(byte[] source)
            {
                data = source;
                index = 0;
                chrbuf = new ByteWriter();
            }

            /// <summary>
            /// Returns the name of the current pair.
            /// </summary>
            public string GetName()
            {
                return name;
            }

            /// <summary>
            /// Returns the value of the current pair.
            /// </summary>
            public string GetValue()
            {
                return value;
            }

            /// <summary>
            /// Positions the reader to the next name-value pair.
            /// </summary>
            public bool ReadNext()
            {
                name = ReadUntil(':');
                /* Begin If Statement */
                if (name == null)
                {
                    return false;
                }
                /* End If Statement */
                this.value = ReadUntil((char)0);
                return true;
            }

            /// <summary>
            /// Reads until the specified end-character.
            /// </summary>
            private string ReadUntil(char close)
            {
                /* Begin If Statement */
                if (index >= data.Length)
                {
                    return null;
                }
                /* End If Statement */
                int end = -1;
                byte chr;
                bool newline = false;
                chrbuf.T();
                /* Begin For Statement */
                for (int i = index; i < data.Length; i++)
                {
                    chr = data[i];
                    /* Begin If Statement */
                    if (chr == ' ' && chrbuf.e() == 0)
                    {
                        continue;
                    }
                    if (chr == (byte)close)
                    {
                        end = i + 1;
                        break;
                    }
                    if (chr == '\r' || chr == '\n')
                    {
                        newline = true;
                    }
                    else
                    {
                        if (newline)
                        {
                            if (chr == ' ')
                            {
                                newline = false;
                                continue;
                            }
                            end = i;
                            break;
                        }
                        chrbuf.a(chr);
                        continue;
                    }
                    /* End If Statement */
                }
                /* End For Statement */
                /* Begin If Statement */
                if (end == -1)
                {
                    end = data.Length;
                }
                /* End If Statement */
                index = end;
                return StringUtil2.QQ(chrbuf.Y(), "utf-8");
            }
        }

        #endregion

        /// <summary>
        /// An object that represents the profile's attributes.
        /// </summary>
        internal sealed class DigestEntry
        {
            /// <summary>
            /// Name of the digest algorithm.
            /// </summary>
            public string Algorithm;
            /// <summary>
            /// Digest value.
            /// </summary>
            public byte[] Digest;
        }

        #endregion
    }
}
