/*
 * Collects JOSE header parameters in per-field buffers and renders them as a header string in
 * ToString. A non-empty raw header overrides everything and is passed through Base64Encoder.V.
 * Otherwise the subclass adds its fields through WriteHeaderFields, the standard fields follow in
 * a fixed order, and custom entries come last. EdiWriter then writes each HeaderEntry between its
 * Dr and DG calls. Empty buffers are skipped, so only parameters that were set appear. ClearFields
 * runs from both the constructor and Reset.
 */
namespace DataAccess
{
	internal abstract class JoseHeaderBase : BaseCommand
	{
		/// <summary>
		/// Set back to null by ClearFields along with the other header state.
		/// </summary>
		protected internal CertificateHandle headerPart;

		/// <summary>
		/// ToString calls this first, so subclass fields come before the standard ones.
		/// </summary>
		protected internal abstract void WriteHeaderFields(ObjectList3 fields);

		private ByteBuffer2 contentType = new ByteBuffer2();
		private ByteBuffer2 critical = new ByteBuffer2();
		private ByteBuffer2 jwk = new ByteBuffer2();
		private ByteBuffer2 jwkSetUrl = new ByteBuffer2();
		private ByteBuffer2 keyId = new ByteBuffer2();
		private ByteBuffer2 type = new ByteBuffer2();
		private ByteBuffer2 certChain = new ByteBuffer2();
		private ByteBuffer2 thumbprint = new ByteBuffer2();
		private ByteBuffer2 thumbprintS256 = new ByteBuffer2();
		private ByteBuffer2 certUrl = new ByteBuffer2();
		private ByteBuffer2 iv = new ByteBuffer2();
		private ByteBuffer2 tag = new ByteBuffer2();
		/// <summary>
		/// When non-empty, ToString returns this in place of the built header.
		/// </summary>
		private ByteBuffer2 rawHeader = new ByteBuffer2();
		private ObjectList3 customFields = new ObjectList3();
		private StringList pendingCertificates = new StringList();
		private StringList extraCertificates = new StringList();
		private StringList certificates = new StringList();
		private ObjectList3 namedParts = new ObjectList3();

		public JoseHeaderBase()
		{
			ClearFields();
		}

		public void SetKeyId(string value)
		{
			keyId.M(value);
		}

		public void SetCertChain(string value)
		{
			certChain.M(value);
		}

		public void SetThumbprint(string value)
		{
			EncodeThumbprint(value, thumbprint);
		}

		public void SetThumbprintS256(string value)
		{
			EncodeThumbprint(value, thumbprintS256);
		}

		/// <summary>
		/// Returns the live list, so any change the caller makes shows up in this header.
		/// </summary>
		public StringList GetCertificates()
		{
			return certificates;
		}

		public void AddCertificate(string value)
		{
			certificates.f(value);
		}

		public void ClearCertificates()
		{
			certificates.i();
		}

		public void AddNamedPart(string value)
		{
			// Each call adds a CertificateHandle of kind 9 that carries the given text, an empty
			// string and "*".
			CertificateHandle part = new CertificateHandle(9, value, "", "*");
			namedParts.Add(part);
		}

		public virtual void Reset()
		{
			ClearFields();
		}

		public override string ToString()
		{
			ByteBuffer2 result = new ByteBuffer2();
			if (rawHeader.k() > 0) {
				Base64Encoder.V(rawHeader.f(), result);
				return result.f();
			}
			ObjectList3 fields = new ObjectList3();
			WriteHeaderFields(fields);
			if (type.k() > 0) {
				AddField(fields, "typ", type.f(), 2);
			}
			if (contentType.k() > 0) {
				AddField(fields, "cty", contentType.f(), 2);
			}
			if (critical.k() > 0) {
				AddField(fields, "crit", critical.f(), 1);
			}
			if (keyId.k() > 0) {
				AddField(fields, "kid", keyId.f(), 2);
			}
			if (jwkSetUrl.k() > 0) {
				AddField(fields, "jku", jwkSetUrl.f(), 2);
			}
			if (jwk.k() > 0) {
				AddField(fields, "jwk", jwk.f(), 2);
			}
			if (certUrl.k() > 0) {
				AddField(fields, "x5u", certUrl.f(), 2);
			}
			if (thumbprint.k() > 0) {
				AddField(fields, "x5t", thumbprint.f(), 2);
			}
			if (thumbprintS256.k() > 0) {
				AddField(fields, "x5t#S256", thumbprintS256.f(), 2);
			}
			if (certChain.k() > 0) {
				AddField(fields, "x5c", certChain.f(), 1);
			}
			// iv and tag hold bytes, so each passes through Base64Encoder.S before it becomes
			// header text.
			if (iv.k() > 0) {
				ByteBuffer2 encodedIv = new ByteBuffer2();
				Base64Encoder.S(iv.M(), 0, iv.k(), encodedIv);
				AddField(fields, "iv", encodedIv.f(), 2);
			}
			if (tag.k() > 0) {
				ByteBuffer2 encodedTag = new ByteBuffer2();
				Base64Encoder.S(tag.M(), 0, tag.k(), encodedTag);
				AddField(fields, "tag", encodedTag.f(), 2);
			}
			// Custom entries keep their own encoding kind and come after every standard field.
			for (int index = 0; index < customFields.Count; index++) {
				HeaderEntry custom = (HeaderEntry)customFields[index];
				AddField(fields, custom.GetName(), custom.GetValue(), custom.GetEncodingKind());
			}
			EdiWriter writer = new EdiWriter(this, this);
			writer.Dr();
			for (int index = 0; index < fields.Count; index++) {
				HeaderEntry entry = (HeaderEntry)fields[index];
				writer.T(entry.GetName(), entry.GetValue(), entry.GetEncodingKind());
			}
			writer.DG();
			result.M(writer.x());
			return result.f();
		}

		/// <summary>
		/// Wraps the name, value and kind in a HeaderEntry and appends it, so output order follows
		/// call order.
		/// </summary>
		public static void AddField(ObjectList3 fields, string name, string value, int encodingKind)
		{
			HeaderEntry entry = new HeaderEntry();
			entry.SetName(name);
			entry.SetValue(value);
			entry.SetEncodingKind(encodingKind);
			fields.Add(entry);
		}

		/// <summary>
		/// Writes the certificates as a bracketed, comma-separated list of quoted strings: two
		/// certificates A and B give ["A","B"]. An empty list writes nothing, not even the
		/// brackets. Each certificate loses its PEM BEGIN and END markers and its line breaks
		/// before cert.q() runs.
		/// </summary>
		public static void EncodeCertChain(StringList certs, ByteBuffer2 output)
		{
			if (certs.Y() == 0) {
				return;
			}
			ByteBuffer2 cert = new ByteBuffer2();
			output.V('[');
			for (int index = 0; index < certs.Y(); index++) {
				if (index > 0) {
					output.V(',');
				}
				output.V('"');
				cert.M(certs.a(index));
				cert.q("-----BEGIN CERTIFICATE-----", "");
				cert.q("-----END CERTIFICATE-----", "");
				// \r\n is replaced before \n so that Windows line endings leave no stray \r.
				cert.q("\r\n", "");
				cert.q("\n", "");
				cert.q();
				output.x(cert.f());
				output.V('"');
			}
			output.V(']');
		}

		private void ClearFields()
		{
			contentType.l();
			critical.l();
			jwk.l();
			jwkSetUrl.l();
			keyId.l();
			type.l();
			certChain.l();
			thumbprint.l();
			thumbprintS256.l();
			certUrl.l();
			iv.l();
			tag.l();
			rawHeader.l();
			customFields.Clear();
			certificates.i();
			pendingCertificates.i();
			extraCertificates.i();
			headerPart = null;
		}

		/// <summary>
		/// Runs the value through Base64Encoder.U into a scratch buffer and then through
		/// Base64Encoder.S into the target. This is the same S step that ToString applies to iv and
		/// tag.
		/// </summary>
		private void EncodeThumbprint(string value, ByteBuffer2 target)
		{
			ByteBuffer2 decoded = new ByteBuffer2();
			target.l();
			Base64Encoder.U(value, decoded);
			Base64Encoder.S(decoded.M(), 0, decoded.k(), target);
		}
	}
}
