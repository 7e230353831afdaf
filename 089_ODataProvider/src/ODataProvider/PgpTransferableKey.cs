/*
 * Represents one key as a primary key packet with lists of subkeys, user IDs, key signatures and
 * user attributes. The static ReadKeys builds these from a parsed packet stream, and FlattenKey
 * turns one back into a packet list. ReadKeys walks the packets with a numeric state, so direct
 * signatures, user IDs with their signatures, attributes and subkeys attach to the key being
 * built, and a new key starts whenever the state returns to 0. The signing, verifying and key
 * encryption methods share one path: CheckRevocation, then SelectKey, which resolves a user ID or
 * key ID to the primary key or a subkey through FindUserIdIndex and FindKeyIndex. A key with a
 * null primary packet but a key signature found by FindPrimaryBindingIndex counts as orphaned, and
 * its exports come from that signature.
 */
namespace ODataProvider {
internal sealed class PgpTransferableKey : AmqpObject {

        /// <summary>
        /// Null for a key whose stream begins with a type 2 packet instead of a type 6 or 5 one;
        /// many members dereference it without a null check, so they need a non-null primary key.
        /// </summary>
        private KeyPacketBase primaryKey;

        /// <summary>
        /// Set only by ConvertToSecret; while it is true, BindChildren returns without doing
        /// anything.
        /// </summary>
        private bool converted;

        private ObjectList2 subkeys = new ObjectList2();
        private ObjectList2 userIds = new ObjectList2();
        private ObjectList2 keySignatures = new ObjectList2();
        private ObjectList2 userAttributes = new ObjectList2();

        /// <summary>
        /// BuildUserIdLists caches two values here: the chosen primary user ID text, and the
        /// remaining ones joined with ", ". A non-empty primaryUserId means the cache is already
        /// built.
        /// </summary>
        private ByteBuffer2 primaryUserId = new ByteBuffer2();
        private ByteBuffer2 otherUserIds = new ByteBuffer2();

        public PgpTransferableKey()
        {
            primaryKey = null;
            converted = false;
        }

        /// <summary>
        /// True only when the primary packet reports type 5, which ReadKeys pairs with a
        /// SecretKeyPacket instance; the secret-key methods below check this before casting
        /// primaryKey.
        /// </summary>
        public bool HasSecretKey()
        {
            return (primaryKey!=null && ((Packet2)primaryKey).f()==5);
        }

        public bool IsEmpty()
        {
            return primaryKey==null;
        }

        /// <summary>
        /// Needs a primary key. For version 4 (j() == 4) it also needs at least one user ID, since
        /// the lifetime comes from the first user ID. Version 3 derives the lifetime from S()
        /// through PgpNames.C, and any other version keeps a lifetime of 0.
        /// </summary>
        public bool IsExpired()
        {
            long created = primaryKey.B();
            long lifetime = 0;
            if (primaryKey.j()==4){
                PgpUserIdPacket userId = (PgpUserIdPacket)userIds[0];
                lifetime = userId.d();
            }
            else if (primaryKey.j()==3) {
                lifetime = PgpNames.C(primaryKey.S());
            }
            // A lifetime of 0 means the key never expires, whatever its creation time.
            if (lifetime==0) return false;
            // The lifetime is scaled by 1000 before it is added to the creation time: with created
            // 5000000 and lifetime 3600, the key counts as expired once PgpNames.l() passes
            // 8600000.
            return (PgpNames.l() > (created + lifetime * 1000));
        }

        /// <summary>
        /// FindKeyIndex returns 0 for the primary key, i + 1 for subkey i and -1 when nothing
        /// matches; an unmatched ID gives false rather than throwing.
        /// </summary>
        public bool IsUserIdExpired(string userId)
        {

            int index = this.FindKeyIndex(userId);
            if (index==0){
                return IsExpired();
            }
            else {
                // Index 2, for example, checks subkeys[1].
                return (index > 0 && ((PgpSubkey)subkeys[index-1]).y());
            }
        }

        public bool IsOrphaned()
        {
            // Orphaned means no primary packet but a key signature for which A() holds, which
            // ReadKeys builds when a key starts with a type 2 packet.
            return (this.primaryKey==null && this.FindPrimaryBindingIndex() >= 0);
        }

        public void ExportPublicKey(ByteBuffer2 output)
        {
            ExportKey(output, true);
        }

        /// <summary>
        /// With asHex true, Q writes into a scratch buffer whose bytes PgpNames.X then writes into
        /// output; with false, Q writes into output directly.
        /// </summary>
        public void ExportKey(ByteBuffer2 output, bool asHex)
        {
            ByteBuffer2 raw = new ByteBuffer2();
            // An orphaned key has no primaryKey to call Q on, so the output comes from
            // ExportUserPacket and the binding signature.
            if (this.IsOrphaned()){
                this.ExportUserPacket(output, asHex);
                return;
            }
            if (asHex){
                primaryKey.Q(raw);
                PgpNames.X(raw.C(), raw.f(), output);
            }
            else {
                primaryKey.Q(output);
            }
        }

        /// <summary>
        /// Works like ExportKey but through primaryKey.m. An orphaned key takes the value from the
        /// binding signature: as text through S() in asHex mode, or written by W otherwise.
        /// </summary>
        public void ExportUserPacket(ByteBuffer2 output, bool asHex)
        {
            ByteBuffer2 raw = new ByteBuffer2();
            if (this.IsOrphaned()){
                PgpKeySignature binding = (PgpKeySignature)keySignatures[this.FindPrimaryBindingIndex()];
                if (asHex){
                    output.N(binding.S());
                }
                else {
                    binding.W(output);
                }
                return;
            }
            if (asHex){
                primaryKey.m(raw);
                PgpNames.X(raw.C(), raw.f(), output);
            }
            else {
                primaryKey.m(output);
            }
        }

        public string GetKeyIdHex()
        {
            // Versions 3 and below pass the fixed 255 to UW instead of the key's A() value.
            if (primaryKey.j()<=3) return PgpNames.UW(255);
            return PgpNames.UW(primaryKey.A());
        }

        /// <summary>
        /// For A() 19 or 22, the size comes from PgpNames.Ui over Bw(); otherwise Z() is multiplied
        /// by 8, so a Z() of 256 gives 2048.
        /// </summary>
        public int GetKeyBits()
        {
            if (primaryKey.A()==19 || primaryKey.A()==22) return PgpNames.Ui(primaryKey.Bw());
            return primaryKey.Z() * 8;
        }

        /// <summary>
        /// Starts from the first user ID's flags, so at least one user ID is needed. With
        /// includeSubkeys, each subkey's d() is ORed in: 0x03 from the user ID and 0x0C from a
        /// subkey give 0x0F.
        /// </summary>
        public int GetKeyFlags(bool includeSubkeys)
        {
            int flags = ((PgpUserIdPacket)userIds[0]).f();
            if (includeSubkeys){
                for (int i = 0; i < subkeys.Count; i++) {
                    PgpSubkey subkey = (PgpSubkey)subkeys[i];
                    flags |= subkey.d();
                }
            }
            return flags;
        }

        public int GetPrimaryUserIdFlags()
        {
            return ((PgpUserIdPacket)userIds[0]).P();
        }

        /// <summary>
        /// BuildUserIdLists(false) reuses the cached text once it is filled, so later changes to
        /// userIds are not reflected here.
        /// </summary>
        public void WritePrimaryUserId(ByteBuffer2 output)
        {
            this.BuildUserIdLists(false);
            output.H(primaryUserId.N(), primaryUserId.f());
        }

        public void EncodePrimaryUserId(ByteBuffer2 output)
        {
            ((PgpUserIdPacket)userIds[0]).i(output);
        }

        public void EncodePrimaryUserIdData(ByteBuffer2 output)
        {
            ((PgpUserIdPacket)userIds[0]).y(output);
        }

        public void EncodeUserIdInfo(ByteBuffer2 output)
        {
            ((PgpUserIdPacket)userIds[0]).g(output);
        }

        /// <summary>
        /// Lists the y() text of every key signature except those for which A() holds (the same
        /// test FindPrimaryBindingIndex uses), passing each through PgpNames.E before appending.
        /// </summary>
        public void WriteUserIdList(ByteBuffer2 output)
        {
            ByteBuffer2 text = new ByteBuffer2();
            for (int i = 0; i < keySignatures.Count; i++) {
                PgpKeySignature signature = (PgpKeySignature)keySignatures[i];
                if (signature.A()){
                    continue;
                }
                // The separator depends on output's current length, so if output already holds
                // text, the first entry is also preceded by ", ".
                if (output.f() > 0){
                    output.N(", ");
                }
                text.H(signature.y());
                PgpNames.E(text);
                output.N(text.N());
            }
        }

        public bool HasPrimaryBinding()
        {
            return this.FindPrimaryBindingIndex() >= 0;
        }

        public int GetPrimaryBindingStatus()
        {
            // Returns 0 when no binding signature exists; otherwise the binding's l() value, which
            // CheckRevocation compares with 1 and 3.
            if (this.HasPrimaryBinding()==false) return 0;
            PgpKeySignature binding = (PgpKeySignature)keySignatures[this.FindPrimaryBindingIndex()];
            return binding.l();
        }

        public void WritePrimaryBinding(ByteBuffer2 output)
        {
            // d() runs before the check, so the buffer is reset even when there is no binding.
            output.d();
            if (this.HasPrimaryBinding()==false) return;
            PgpKeySignature binding = (PgpKeySignature)keySignatures[this.FindPrimaryBindingIndex()];
            binding.C(output);
        }

        /// <summary>
        /// Appends copies to target's lists without clearing them, so a filled target keeps what it
        /// had. The primary key is rebuilt from N() and xO() outside the try block, while any
        /// exception from copying the lists is wrapped in a ProtocolException.
        /// </summary>
        public void CopyTo(PgpTransferableKey target)
        {
            target.primaryKey = new KeyPacketBase();
            ((Packet2)target.primaryKey).y(primaryKey.N(), primaryKey.xO());
            try {
                for (int i = 0; i < subkeys.Count; i++) {
                    PgpSubkey source = (PgpSubkey)subkeys[i];
                    PgpSubkey copy = new PgpSubkey();
                    source.f(copy, true);
                    target.subkeys.Add(copy);
                }
                for (int i = 0; i < userIds.Count; i++) {
                    target.userIds.Add(((PgpUserIdPacket)userIds[i]).Clone());
                }
                for (int i = 0; i < keySignatures.Count; i++) {
                    target.keySignatures.Add(((PgpKeySignature)keySignatures[i]).Clone());
                }
                for (int i = 0; i < userAttributes.Count; i++) {
                    target.userAttributes.Add(((PgpUserAttribute)userAttributes[i]).Clone());
                }
            }
            catch (System.Exception ex) {
                throw new ProtocolException(ex);
            }
        }

        /// <summary>
        /// Matches user ID text via FindUserIdIndex, whereas ContainsUserId below goes through
        /// FindKeyIndex and so compares key identifiers.
        /// </summary>
        public bool HasUserIdExact(string userId)
        {
            int index = this.FindUserIdIndex(userId);
            return (index > -1);
        }

        public bool ContainsUserId(string Address)
        {
            int i = this.FindKeyIndex(Address);
            return (i > -1);
        }

        /// <summary>
        /// Throws 508 unless the primary is a secret key packet, then hands the password to its
        /// DecryptSecretData.
        /// </summary>
        public void UnlockSecretKey(string password)
        {
            if (!this.HasSecretKey()==true) throw new ProtocolException (508, "No secret key.");
            ((SecretKeyPacket)(object)primaryKey).DecryptSecretData(password);
        }

        /// <summary>
        /// Fills a one-pass signature packet with signature type 0, the hash type, and the
        /// algorithm and m() identifier of the key SelectKey picks for signing; usage is passed as
        /// SelectKey's mode.
        /// </summary>
        public void ExportSecretKeyPacket(byte type, OnePassSignaturePacket packet, string userId, int usage)
        {
            if (!this.HasSecretKey()==true) throw new ProtocolException (508, "No secret key.");
            // Passing 0 makes CheckRevocation throw whenever a binding signature exists,
            // regardless of its status.
            CheckRevocation(0);
            SecretKeyPacket secretKey = (SecretKeyPacket)(object)SelectKey(userId, false, true, usage);
            if (secretKey==null) throw new ProtocolException (128, PgpNames.Vg(128));
            ByteBuffer2 keyId = new ByteBuffer2();
            packet.SetHashAlgorithm(type);
            packet.SetPublicKeyAlgorithm(((KeyPacketBase)secretKey).A ());
            packet.SetSignatureType(0);
            secretKey.m(keyId);
            packet.SetKeyId(keyId.C(), keyId.f());
        }

        /// <summary>
        /// Selects a key the same way as ExportSecretKeyPacket. It then sets up pkt with signature
        /// type 0 and default subpackets, and signs hash with the chosen secret key and password.
        /// </summary>
        public void SignWithSubkey(HashTransform hash, byte type, string password,
                      SignaturePacket pkt, string userId, int kind, bool option)
        {
            if (!this.HasSecretKey()==true) throw new ProtocolException (508, "No secret key.");
            CheckRevocation(0);
            SecretKeyPacket secretKey = (SecretKeyPacket)(object)SelectKey(userId, false, true, kind);
            if (secretKey==null) throw new ProtocolException (128, PgpNames.Vg(128));
            pkt.SetSignatureType(0);
            pkt.AddDefaultSubpackets(0);
            pkt.SetHashAlgorithm(type);
            pkt.SetPublicKeyAlgorithm(((KeyPacketBase)secretKey).A());
            pkt.Sign(secretKey, password, option, hash);
        }

        /// <summary>
        /// Unlike the signing paths, this passes the signature's creation time to CheckRevocation,
        /// so a bound key passes only if the binding's l(time) accepts that time; no HasSecretKey
        /// check is made.
        /// </summary>
        public bool VerifySignature(SignaturePacket pkt, string userId, HashTransform hash)
        {
            CheckRevocation(pkt.GetCreationTime());
            // Mode 99 is neither 1 nor 2, so wildcard selection does not skip expired keys here.
            KeyPacketBase key = SelectKey(userId, false, true, 99);
            if (key==null) throw new ProtocolException (128, PgpNames.Vg(128));
            return pkt.VerifyHash(key, hash);
        }

        /// <summary>
        /// Picks a key for encryption and writes its m() identifier and algorithm into writer. It
        /// then passes the BA() parameters to writer.u, and a CryptographicException there becomes
        /// ProtocolException 123.
        /// </summary>
        public void EncryptSecretKey(PgpKeyWriter writer, string userId, int kind)
        {
            CheckRevocation(0);
            KeyPacketBase key = SelectKey(userId, true, false, kind);
            if (key==null) throw new ProtocolException (128, PgpNames.Vg(128));
            ByteBuffer2 keyId = new ByteBuffer2();
            key.m(keyId);
            writer.S(keyId.C(), keyId.f());
            writer.N(key.A ());
            ByteBuffer2 fingerprint = new ByteBuffer2();
            ByteBuffer2 curveData = new ByteBuffer2();
            // Only algorithm 18 gets curve data from BO()/BU() and a Q() value; other algorithms
            // pass both buffers empty.
            if (key.A ()==18){
                curveData.y(key.BO (), key.BU ());
                key.Q(fingerprint);
            }
            try {
                object parameters = key.BA ();
                writer.u(parameters, fingerprint, curveData);
            }
            catch (System.Security.Cryptography.CryptographicException ex) {
                throw new ProtocolException (ex, 123, "Cannot encrypt secret key.");
            }
        }

        /// <summary>
        /// Reads 8 bytes from reader.N() and turns them into text with PgpNames.X. SelectKey then
        /// looks that text up for an encryption-capable key, and a CryptographicException from
        /// ExtractKeyParameters becomes ProtocolException 130.
        /// </summary>
        public void DecryptSecretKey(PgpKeyWriter reader, string password)
        {
            if (!this.HasSecretKey()==true) throw new ProtocolException (508, "No secret key.");
            ByteBuffer2 keyId = new ByteBuffer2();
            PgpNames.X(reader.N(), 8, keyId);
            CheckRevocation(0);
            SecretKeyPacket secretKey = (SecretKeyPacket)(object)SelectKey(keyId.N (), true, false, 99);
            if (secretKey==null) throw new ProtocolException (128, PgpNames.Vg(128));
            ByteBuffer2 fingerprint = new ByteBuffer2();
            ByteBuffer2 curveData = new ByteBuffer2();
            if (((KeyPacketBase)secretKey).A ()==18){
                curveData.y(secretKey.BO (), secretKey.BU ());
                secretKey.Q(fingerprint);
            }
            try {
                object parameters = secretKey.ExtractKeyParameters(password);
                reader.S(parameters, fingerprint, curveData);
            }
            catch (System.Security.Cryptography.CryptographicException ex) {
                throw new ProtocolException (ex, 130, "Cannot decrypt secret key.");
            }
        }

        /// <summary>
        /// Hands primaryKey to each key signature, user ID and subkey. The guard returns at once
        /// when converted is true, that is after ConvertToSecret.
        /// </summary>
        public void BindChildren()
        {
            if (!converted==false) return;
            for (int i = 0; i < keySignatures.Count; i++) {
                ((PgpKeySignature)keySignatures[i]).N(primaryKey);
            }
            for (int j = 0; j < userIds.Count; j++) {
                ((PgpUserIdPacket)userIds[j]).l(primaryKey);
            }
            for (int k = 0; k < subkeys.Count; k++) {
                ((PgpSubkey)subkeys[k]).N(primaryKey);
            }
        }

        /// <summary>
        /// Orphaned keys delegate to the binding signature's v, others to primaryKey.l; both write
        /// into output.
        /// </summary>
        public void ExportUserId(string userId, ByteBuffer2 output)
        {
            if (this.IsOrphaned()){
                ((PgpKeySignature)keySignatures[this.FindPrimaryBindingIndex()]).v(userId, output);
            }
            else {
                primaryKey.l(userId, output);
            }
        }

        /// <summary>
        /// Makes this key a secret-key copy of source. The primary becomes a SecretKeyPacket filled
        /// from source.primaryKey by X and given keyFile through LoadKeyDecoder, and each subkey is
        /// rebuilt from a file located under keyFolder.
        /// </summary>
        public void ConvertToSecret(PgpTransferableKey source, string keyFile, string keyFolder)
        {
            this.converted = true;
            this.primaryKey = new SecretKeyPacket();
            SecretKeyPacket secretKey = (SecretKeyPacket)(object)this.primaryKey;
            secretKey.X(source.primaryKey);
            secretKey.LoadKeyDecoder(keyFile);
            this.subkeys.Clear();
            ByteBuffer2 path = new ByteBuffer2();
            for (int i = 0; i < source.subkeys.Count; i++) {
                PgpSubkey ptr = (PgpSubkey)source.subkeys[i];
                path.d();
                // S builds this subkey's file path in path, which d() empties first so each
                // iteration starts fresh. If PgpNames.VC rejects the path, the conversion stops
                // with 114.
                ptr.S(keyFolder, path);
                if (!PgpNames.VC(path.N())){
                    throw new ProtocolException (114, "Cannot find private key file for subkey");
                }
                PgpSubkey subkey = null;
                subkey = new PgpSubkey();
                subkey.H(ptr, path.N());
                this.subkeys.Add(subkey);
            }
            this.userIds.Clear();
            for (int i = 0; i < source.userIds.Count; i++) {
                // User IDs, key signatures and attributes are added as the same objects source
                // holds, not clones, so both keys share them afterwards.
                this.userIds.Add(source.userIds[i]);
            }
            this.keySignatures.Clear();
            for (int i = 0; i < source.keySignatures.Count; i++) {
                this.keySignatures.Add(source.keySignatures[i]);
            }
            this.userAttributes.Clear();
            for (int i = 0; i < source.userAttributes.Count; i++) {
                this.userAttributes.Add(source.userAttributes[i]);
            }
            this.primaryUserId.NT(source.primaryUserId);
            this.otherUserIds.NT(source.otherUserIds);
        }

        /// <summary>
        /// Returns the index of the first key signature for which A() holds, or -1; this binding
        /// serves orphaned exports and revocation checks.
        /// </summary>
        private int FindPrimaryBindingIndex()
        {
            for (int i = 0; i < keySignatures.Count; i++) {
                PgpKeySignature signature = (PgpKeySignature)keySignatures[i];
                if (signature.A()) return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns null only on the specific-ID path; the wildcard path either returns a key it
        /// found or throws 128 with the reasons collected in text.
        /// </summary>
        private KeyPacketBase SelectKey(string userId, bool forEncryption, bool forSigning, int mode)
        {
            ByteBuffer2 text = new ByteBuffer2();
            text.H(userId);
            bool newest, skipExpired, expired;
            PgpUserIdPacket firstUserId = null;
            PgpSubkey subkey = null;
            // A non-empty userId that Td does not match to "*" selects a key directly. An exact
            // user ID match means the primary key (index 0); otherwise FindKeyIndex maps key IDs
            // to 0 or to subkey index + 1.
            if (text.f()>0 && !text.Td("*")){
                int index = HasUserIdExact(userId) ? 0 : -1;
                if (index<=-1) index = this.FindKeyIndex(userId);
                if (index==0){
                    if (PgpNames.y(this.primaryKey.A(), -1, forEncryption, forSigning)) return this.primaryKey;
                }
                else if (index>0){
                    subkey = (PgpSubkey)subkeys[index-1];
                    // Subkeys for which E() holds are passed over, here and in the wildcard loop.
                    // PgpNames.y decides capability from the algorithm, the d() flags when C()
                    // holds (else -1) and the requested use.
                    if (!subkey.E()){
                        if (PgpNames.y(subkey.A(), (subkey.C()) ? subkey.d() : -1,
                            forEncryption, forSigning)) return subkey.N();
                    }
                }
                return null;
            }
            text.d();
            firstUserId = (PgpUserIdPacket)userIds[0];
            // Mode 2 picks the newest suitable key and implies skipping expired ones; mode 1 only
            // skips expired ones; any other mode, such as 0 or 99, does neither.
            newest = mode == 2;
            skipExpired = newest || mode == 1;
            expired = IsExpired();
            KeyPacketBase candidate = null;
            // `!(!expired)` equals expired: when expired keys must be skipped and the primary
            // itself has expired, selection fails at once, with expiration details added to the
            // message.
            if (skipExpired && !(!expired)){
                text.H(PgpNames.Vg(128));
                text.N(" The primary key is expired.");
                this.AppendExpirationInfo(text);
                throw new ProtocolException (128, text.N());
            }
            // The primary's capability uses the first user ID's f() flags only when that user ID's
            // A() holds.
            if (PgpNames.y((int)(this.primaryKey.A()), firstUserId.A() ? firstUserId.f()  : -1, forEncryption, forSigning)){
                if (newest){
                    if (!expired){candidate = this.primaryKey;}
                }
                else {
                    // Outside newest mode, a suitable primary is returned at once for signing, but
                    // for encryption it only becomes the fallback, so a suitable subkey found
                    // below wins. For example, mode 0 encryption with a suitable primary and one
                    // suitable subkey returns the subkey.
                    if (!skipExpired || !expired){
                        if (forSigning) {return this.primaryKey;}
                        candidate = this.primaryKey;
                    }
                }
                if (candidate==null){
                    text.H("The primary key is suitable but expired.");
                    this.AppendExpirationInfo(text);
                }
            }
            for (int i = 0; i < subkeys.Count; i++) {
                subkey = (PgpSubkey)subkeys[i];
                if (subkey.E()) continue;
                if (!PgpNames.y((int)(subkey.A()), subkey.C() ? subkey.d()  : -1,
                    forEncryption, forSigning)) continue;
                // Expired subkeys are skipped, with a note added to text, only when skipExpired is
                // set.
                if (skipExpired && subkey.y()){
                    text.j("The subkey %s is expired.", new object[]{subkey.f()});
                    continue;
                }
                // In newest mode, the candidate is replaced whenever the subkey's B() creation
                // value is larger: a primary at 100 and subkeys at 300 and 200 end with the subkey
                // at 300.
                if (newest){
                    KeyPacketBase key = subkey.N();
                    if (candidate == null || (candidate != null && candidate.B() < key.B())){
                        candidate = key;
                    }
                    continue;
                }
                // Outside newest mode, the first suitable subkey is returned.
                return subkey.N();
            }
            if (candidate==null){
                throw new ProtocolException (128, PgpNames.Vg(128)+" "+text.N());
            }
            return candidate;
        }

        /// <summary>
        /// Without a binding signature nothing is checked. With time 0, any binding counts as
        /// revoked. With a time, status 1 or 3 lets the binding's l(time) decide and every other
        /// status counts as revoked: status 1 with l(time) true passes, while status 2 always
        /// throws 139.
        /// </summary>
        private void CheckRevocation(long time)
        {
            if (this.HasPrimaryBinding()==false) return;
            int status = this.GetPrimaryBindingStatus();
            bool revoked = false;
            if (time!=0){
                if (status==1 || status==3){
                    revoked = !(((PgpKeySignature)keySignatures[this.FindPrimaryBindingIndex()]).l(time));
                }
                else {
                    revoked = true;
                }
            }
            else revoked = true;
            if (revoked) throw new ProtocolException (139, "The key is revoked.");
        }

        /// <summary>
        /// With force false, a non-empty cached primaryUserId is kept as is; otherwise both buffers
        /// are cleared and rebuilt.
        /// </summary>
        private void BuildUserIdLists(bool force)
        {
            if (!force && primaryUserId.f()>0) return;
            primaryUserId.d();
            otherUserIds.d();
            if (userIds.Count <= 0) return;
            PgpUserIdPacket userId = null;
            // A single user ID is the primary and leaves otherUserIds empty.
            if (userIds.Count == 1){
                userId = (PgpUserIdPacket)userIds[0];
                primaryUserId.H(userId.C());
                return;
            }
            PgpUserIdPacket primary = null;
            // The scan starts at index 0 and the candidate is replaced whenever B holds against
            // it.
            for (int index = 0; index < userIds.Count; index++) {
                userId = (PgpUserIdPacket)userIds[index];
                if (primary == null || userId.B(primary)){
                    primary = userId;
                }
            }
            if (primary == null) return;
            primaryUserId.H(primary.C());
            // The remaining IDs are compared by reference with the chosen one and joined with ", "
            // in list order.
            for (int index = 0; index < userIds.Count; index++) {
                userId = (PgpUserIdPacket)userIds[index];
                if (userId == primary) continue;
                if (otherUserIds.f()>0){otherUserIds.N(", ");}
                otherUserIds.N(userId.C());
            }
        }

        private int FindUserIdIndex(string userId)
        {
            if (PgpNames.Vo(userId)) return -1;
            ByteBuffer2 bracketed = new ByteBuffer2();
            bracketed.Z('<');
            bracketed.N(userId);
            bracketed.Z('>');
            ByteBuffer2 text = new ByteBuffer2();
            text.H(userId);
            bool isAddress = text.TH("@")>0;
            for (int index = 0; index < userIds.Count; index++) {
                PgpUserIdPacket entry = (PgpUserIdPacket)userIds[index];
                text.H(entry.C());
                if (text.TA(userId)){
                    return index;
                }
                if (isAddress && text.TH(bracketed.N())>0){
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns 0 when keyId matches, via TP, the primary's ExportPublicKey text or its asHex
        /// ExportUserPacket text. Otherwise each subkey is tried through its P() and f() values,
        /// giving i + 1 for subkey i. The result is -1 when none match or when PgpNames.Vo accepts
        /// keyId.
        /// </summary>
        private int FindKeyIndex(string keyId)
        {
            if (PgpNames.Vo(keyId)) return -1;
            ByteBuffer2 fingerprint = new ByteBuffer2();
            this.ExportPublicKey(fingerprint);
            ByteBuffer2 keyIdText = new ByteBuffer2();
            this.ExportUserPacket(keyIdText, true);
            if (fingerprint.TP(keyId) || keyIdText.TP(keyId)){
                return 0;
            }
            for (int i = 0; i < subkeys.Count; i++) {
                PgpSubkey subkey = (PgpSubkey)subkeys[i];
                fingerprint.H(subkey.P());
                keyIdText.H(subkey.f());
                if (fingerprint.TP(keyId) || keyIdText.TP(keyId)){
                    return (i+1);
                }
            }
            return -1;
        }

        /// <summary>
        /// Only signature types 24, 25, 40 and 32 are handled, each attached to the most recently
        /// added subkey: 24 and 25 through W, 40 and 32 through C. Other types are ignored.
        /// </summary>
        private void AddSubkeySignature(SignaturePacket signature)
        {
            if (signature.GetSignatureType()!=24 && signature.GetSignatureType()!=25 &&
                signature.GetSignatureType()!=40 && signature.GetSignatureType()!=32){
                return;
            }
            if (this.primaryKey == null) throw new ProtocolException (119, "Missing Primary key packet.");
            if (subkeys.Count<=0) throw new ProtocolException (119, "Missing User Id packet.");
            PgpSubkey subkey = (PgpSubkey)subkeys[subkeys.Count-1];
            if (signature.GetSignatureType()==24 || signature.GetSignatureType()==25){
                subkey.W(signature);
            }
            else {
                subkey.C(signature);
            }
        }

        /// <summary>
        /// Signature types 16 to 19 attach to the most recently read user ID; others are ignored.
        /// </summary>
        private void AddUserIdSignature(SignaturePacket signature)
        {
            if (signature.GetSignatureType()<16 || signature.GetSignatureType()>19) return;
            if (this.primaryKey == null) throw new ProtocolException (119, "Missing Primary key packet.");
            if (userIds.Count <= 0) throw new ProtocolException (119, "Missing User Id packet.");
            PgpUserIdPacket userId = (PgpUserIdPacket)userIds[userIds.Count-1];
            ByteBuffer2 keyId = new ByteBuffer2();
            this.primaryKey.m(keyId);
            // When the issuer key ID equals the primary key's m() value over 8 bytes, the
            // signature goes to W, otherwise to i.
            if (keyId.Z(signature.GetIssuerKeyId(), 8)) { userId.W(signature, 0); return;}
            userId.i(signature, 0);
        }

        /// <summary>
        /// Appends the same values IsExpired uses, so the printed "Expired at" is created +
        /// lifetime * 1000; KeyExpireDays appears only for version 3 keys.
        /// </summary>
        private void AppendExpirationInfo(ByteBuffer2 output)
        {
            output.N("\nFingerprint: ");
            ExportPublicKey(output);
            long created = primaryKey.B();
            output.N(", CreationTime: ");
            output.m(created);
            long lifetime = 0;
            if (primaryKey.j()==4){
                PgpUserIdPacket firstUserId = (PgpUserIdPacket)userIds[0];
                lifetime = firstUserId.d();
            }
            else if (primaryKey.j()==3){
                int expireDays = primaryKey.S();
                lifetime = PgpNames.C(expireDays);
                output.N(", KeyExpireDays: ");
                output.d(expireDays);
            }
            output.N(", KeyExpirationTime: ");
            output.m(lifetime);
            output.N(", Now: ");
            output.m(PgpNames.l());
            output.N(", Expired at: ");
            output.m((created + lifetime*1000));
        }

        /// <summary>
        /// Null data or a non-positive length returns without adding anything. In tolerant mode,
        /// problems go to log and parsing resumes at the next type 6 or 5 packet; otherwise they
        /// throw ProtocolException 117.
        /// </summary>
        public static void ReadKeys(byte[] data, int length, ObjectList2 keys,
                             bool tolerant, AudienceCollection log)
        {
            if (data == null || length <= 0) return;
            ObjectList2 packets = new ObjectList2();
            PgpPacketParser.N(packets, data, length);
            if (packets.Count <= 0) return;
            // State 0 starts a key, 1 collects signatures after a primary packet, and 6 takes one
            // leading signature for a key without a primary. States 2 and 3 read user IDs and
            // their signatures, 4 reads attributes and 5 reads subkeys. `index--` makes the next
            // pass reread the same packet in the new state.
            int state = 0;
            PgpTransferableKey key = null;
            ByteBuffer2 errors = new ByteBuffer2();
            for (int index = 0; index < packets.Count; index++) {
                Packet2 packet = (Packet2)packets[index];
                // Type 12 packets are skipped in every state.
                if (packet.f()==12) continue;
                try {
                    switch (state) {
                        case 0:
                            // Reaching state 0 again means the previous key is complete, so it is
                            // stored before a new one starts.
                            if (key != null){
                                keys.Add(key);
                            }
                            key = new PgpTransferableKey();
                            if (packet.f()==6 || packet.f()==5){
                                key.primaryKey = (packet.f()==6) ? new KeyPacketBase () : new SecretKeyPacket ();
                                ((Packet2)(key.primaryKey)).y(packet.N(), packet.C());
                                state = 1;
                            }
                            else if (packet.f()==2){
                                // A key that starts with a type 2 packet has no primary; state 6
                                // rereads that packet as its binding signature, which produces an
                                // orphaned key.
                                state = 6;
                                index--;
                            }
                            else {
                                errors.H("Invalid key data. Unexpected packet type.");
                                if (tolerant==false){
                                    throw new ProtocolException (117, errors.N());
                                }
                            }
                            break;
                        case 1:
                        case 6:
                            if (packet.f()==2){
                                PgpKeySignature signature = null;
                                signature = new PgpKeySignature();
                                signature.m(key.primaryKey, (SignaturePacket)((object)packet));
                                key.keySignatures.Add(signature);
                                // In state 6 only one signature is taken before moving to subkeys,
                                // so such keys carry no user IDs or attributes.
                                if (state==6) state = 5;
                            }
                            else {
                                state = 2;
                                index--;
                            }
                            break;
                        // State 2 demands a type 13 packet. Once one is read (state 3), signatures
                        // attach to it and any other packet moves on to attributes.
                        case 2:
                        case 3:
                            if (packet.f()==13){
                                PgpUserIdPacket userId = null;
                                userId = new PgpUserIdPacket();
                                userId.W((PgpUserIdData)((object)packet));
                                key.userIds.Add(userId);
                                state = 3;
                            }
                            else if (state!=2 && packet.f()==2){
                                key.AddUserIdSignature((SignaturePacket)((object)packet));
                            }
                            else if (state==2){
                                errors.H("Invalid key data. Expected User Id packet.");
                                if (tolerant==false){
                                    throw new ProtocolException (117, errors.N());
                                }
                            }
                            else {
                                state = 4;
                                index--;
                            }
                            break;
                        case 4:
                            if (packet.f()==17){
                                PgpUserAttribute attribute = null;
                                attribute = new PgpUserAttribute();
                                attribute.A((UserAttributePacket)((object)packet));
                                key.userAttributes.Add(attribute);
                            }
                            else if (packet.f()==2){
                                ((PgpUserAttribute)(key.userAttributes[key.userAttributes.Count-1])).Q((SignaturePacket)((object)packet));
                            }
                            else if (packet.f()==13){
                                state = 3;
                                // Another user ID after attributes goes back to state 3.
                                index--;
                            }
                            else {
                                state = 5;
                                index--;
                            }
                            break;
                        case 5:
                            if (packet.f()==14 || packet.f()==7){
                                PgpSubkey subkey = null;
                                subkey = new PgpSubkey();
                                subkey.H((KeyPacketBase)((object)packet));
                                key.subkeys.Add(subkey);
                            }
                            else if (packet.f()==2){
                                key.AddSubkeySignature((SignaturePacket)((object)packet));
                            }
                            else {
                                // Anything else after subkeys ends the key, and state 0 rereads
                                // the packet as the start of the next key.
                                state = 0;
                                index--;
                            }
                            break;
                    }
                }
                catch (ProtocolException ex) {
                    if (!tolerant) throw ex;
                    errors.N(ex.l());
                }
                // Recovery moves past the current packet to just before the next type 6 or 5
                // packet, so the loop's increment lands on it. The partial key is reported and
                // dropped only if such a packet exists.
                if (tolerant && errors.f()>0){
                    index++;
                    for (; index < packets.Count; index++) {
                        packet = (Packet2)packets[index];
                        if (packet.f()==6 || packet.f()==5){
                            index--;
                            break;
                        }
                    }
                    // If the scan reached the end, key stays set with state 0, and the check after
                    // the loop reports it as "Invalid key data." instead of adding it.
                    if (index != packets.Count) {
                        PgpTransferableKey.ReportLoadError(key, errors.N(), log);
                        if (key != null) key = null;
                    }
                    state = 0;
                    errors.d();
                }
            }
            // The last key is added only when state is 2 or higher; a key left in state 0 or 1 is
            // rejected, or reported in tolerant mode.
            if (key==null || state < 2){
                if (tolerant){
                    PgpTransferableKey.ReportLoadError(key, "Invalid key data.", log);
                    return;
                }
                throw new ProtocolException (117, "Invalid key data.");
            }
            keys.Add(key);
        }

        /// <summary>
        /// Emits the primary and its key signatures, then each user ID, attribute and subkey, each
        /// followed by what its own P, d or l method adds. That follows the order ReadKeys reads.
        /// With strict false, a null primary is added as a null entry and an empty user ID list is
        /// allowed.
        /// </summary>
        public static void FlattenKey(PgpTransferableKey key, bool strict, ObjectList2 packets)
        {
            if (strict && key.primaryKey == null) throw new ProtocolException (118,
                "Invalid key structure. Key must has primary key packet.");
            packets.Add(key.primaryKey);
            for (int i = 0; i < key.keySignatures.Count; i++) {
                PgpKeySignature signature = (PgpKeySignature)key.keySignatures[i];
                packets.Add(signature.W());
            }
            if (strict && key.userIds.Count<=0) throw new ProtocolException (118,
                "Invalid key structure. Key must has one user id packet at least.");
            for (int i = 0; i < key.userIds.Count; i++) {
                PgpUserIdPacket userId = (PgpUserIdPacket)key.userIds[i];
                packets.Add(userId.N());
                userId.P(packets);
            }
            for (int i = 0; i < key.userAttributes.Count; i++) {
                PgpUserAttribute attribute = (PgpUserAttribute)key.userAttributes[i];
                packets.Add(attribute.B());
                attribute.d(packets);
            }
            for (int i = 0; i < key.subkeys.Count; i++) {
                PgpSubkey subkey = (PgpSubkey)key.subkeys[i];
                packets.Add(subkey.N());
                subkey.l(packets);
            }
        }

        /// <summary>
        /// Builds "Failed to load key. " plus message, with " Key Id: " and the asHex
        /// ExportUserPacket text when that export succeeds for a non-empty key. Export errors are
        /// swallowed, so a failed export only leaves the key ID out.
        /// </summary>
        private static void ReportLoadError(PgpTransferableKey key, string message, AudienceCollection log)
        {
            ByteBuffer2 keyId = new ByteBuffer2();
            ByteBuffer2 text = new ByteBuffer2();
            if (key!=null && key.IsEmpty()==false){
                try {
                    key.ExportUserPacket(keyId, true);
                }
                catch (System.Exception) {
                }
            }
            text.H("Failed to load key. ");
            text.N(message);
            if (keyId.f()>0){
                text.N(" Key Id: ");
                text.H(keyId.N(), keyId.f());
            }
            log.A(text.N(), text.f());
        }
    }
}
