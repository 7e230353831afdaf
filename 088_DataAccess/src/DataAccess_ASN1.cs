/*
 * Maps ASN.1 tag-length-value structures onto typed element trees. Each class extends Asn1Element,
 * or Asn1Constructed for list types, and sets ExpectedTag to the tag it accepts. In DecodeContent
 * it walks its children in a fixed order, each DecodeFrom taking a byte position and returning the
 * position after what it read. Most sequences return at once when a child is not Complete, and
 * call DecodeEndOfContents only after every child is read. Most Encode overrides write the
 * children into a scratch Asn1Reader, pass this element's tag to it, and hand its result to the
 * caller's writer. Optional members are found by peeking the next tag byte with ReadByte, and list
 * types type-check each child before encoding.
 */
using System;

namespace DataAccess
{
    /// <summary>
    /// Tag 48 (0x30) is the universal constructed SEQUENCE tag. Its three children are read and
    /// written in the fixed order Version, SerialNumber, Extensions.
    /// </summary>
    internal sealed class TbsCertificate : Asn1Element
    {
        internal llH SerialNumber = new llH();

        public TbsCertificate()
        {
            this.ExpectedTag = 48;
        }

        /// <summary>
        /// Keeps the same tag but replaces the field initializer's Extensions instance with one
        /// built from ecParams. The default instance is dropped.
        /// </summary>
        public TbsCertificate(ContentSink ecParams)
        {
            this.ExpectedTag = 48;
            this.Extensions = new CertBundleBuilder(ecParams);
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            // The children are collected in a scratch writer first. This element's tag is passed
            // to that writer only after all three are in it, and only then does the combined
            // result go to octetWriter.
            Asn1Reader writer = new Asn1Reader();
            this.Version.Encode(writer);
            this.SerialNumber.Encode(writer);
            this.Extensions.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // Each child moves position past what it consumed. If a child is not Complete, the
            // method returns the position reached so far and the later children are not attempted.
            position = this.Version.DecodeFrom(octets, position);
            if (!this.Version.Complete)
            {
                return position;
            }
            position = this.SerialNumber.DecodeFrom(octets, position);
            if (!this.SerialNumber.Complete)
            {
                return position;
            }
            position = this.Extensions.DecodeFrom(octets, position);
            if (!this.Extensions.Complete)
            {
                return position;
            }
            // Reached only when all three children are Complete.
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal PfxVersion Version = new PfxVersion();

        internal CertBundleBuilder Extensions = new CertBundleBuilder();
    }

    /// <summary>
    /// Accepts tag 4, the universal OCTET STRING tag, and steps over its content without
    /// interpreting it.
    /// </summary>
    internal sealed class RawOctetString : Asn1Element
    {
        public RawOctetString()
        {
            this.ExpectedTag = 4;
        }

        protected internal override int DecodeContent(byte[] array, int position)
        {
            // The content bytes are not inspected. The element is marked Complete and position
            // jumps by ContentLength, so content starting at 20 with length 12 returns 32.
            this.Complete = true;
            return position + this.ContentLength;
        }
    }

    /// <summary>
    /// Sequence (tag 48) of a PfxVersion identifier followed by an EncryptedContentInfo payload.
    /// Both are required, in that order, for encoding and decoding.
    /// </summary>
    internal sealed class VersionedSequence : Asn1Element
    {
        public VersionedSequence()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            // Identifier is written before Payload, matching the order DecodeContent expects.
            Asn1Reader writer = new Asn1Reader();
            this.Identifier.Encode(writer);
            this.Payload.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // Decoding stops at whichever of the two children is incomplete, and the end of
            // contents is checked only after both succeed.
            position = this.Identifier.DecodeFrom(octets, position);
            if (!this.Identifier.Complete)
            {
                return position;
            }
            position = this.Payload.DecodeFrom(octets, position);
            if (!this.Payload.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal PfxVersion Identifier = new PfxVersion();

        internal EncryptedContentInfo Payload = new EncryptedContentInfo();
    }

    /// <summary>
    /// Non-sealed sequence (tag 48) pairing an AlgorithmNull identifier with an octet string value.
    /// Decoding returns early if either child is incomplete.
    /// </summary>
    internal class KeyIdentifierSequence : Asn1Element
    {
        public KeyIdentifierSequence()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            // KeyIdentifier is written before KeyValue, the same order DecodeContent reads them.
            Asn1Reader writer = new Asn1Reader();
            this.KeyIdentifier.Encode(writer);
            this.KeyValue.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.KeyIdentifier.DecodeFrom(octets, position);
            if (!this.KeyIdentifier.Complete)
            {
                return position;
            }
            position = this.KeyValue.DecodeFrom(octets, position);
            if (!this.KeyValue.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal AlgorithmNull KeyIdentifier = new AlgorithmNull();

        internal Asn1OctetString KeyValue = new Asn1OctetString();
    }

    /// <summary>
    /// Adds no members and behaves exactly as AlgorithmIdentifier. It only gives
    /// KeyIdentifierSequence.KeyIdentifier its own type.
    /// </summary>
    internal sealed class AlgorithmNull : AlgorithmIdentifier
    {
    }

    /// <summary>
    /// Sequence (tag 48) of an object identifier, an optional element with tag byte 1 (the
    /// universal BOOLEAN tag), and an octet string. Whether the optional element is present is
    /// decided by peeking the byte after the identifier.
    /// </summary>
    internal sealed class BasicConstraintsExtension : Asn1Element
    {
        /// <summary>
        /// Set by CheckOptional so the peek happens at most once per instance. It stays false when
        /// the buffer ends before the peek can be made.
        /// </summary>
        private bool optionalChecked;

        public BasicConstraintsExtension()
        {
            this.ExpectedTag = 48;
            // The optional element is told to match tag byte 1, the same byte CheckOptional tests
            // for.
            this.PathLength.SetExpectedTag(1);
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.IsCertificateAuthority.Encode(writer);
            // PathLength is written only when enabled, by a caller or by an earlier decode.
            // Otherwise the output holds just the identifier and the octet string.
            if (this.PathLength.IsEnabled())
            {
                this.PathLength.Encode(writer);
            }
            this.Criticality.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.IsCertificateAuthority.DecodeFrom(octets, position);
            if (!this.IsCertificateAuthority.Complete)
            {
                return position;
            }
            // If the buffer ends right after the identifier, the method returns without setting
            // optionalChecked. The presence test has then not been made.
            if (!this.optionalChecked)
            {
                if (position >= octets.Length)
                {
                    return position;
                }
                this.CheckOptional(octets, position);
            }
            // When the peeked byte was not 1, PathLength stays disabled and the same byte is left
            // for Criticality to read.
            if (this.PathLength.IsEnabled())
            {
                position = this.PathLength.DecodeFrom(octets, position);
            }
            position = this.Criticality.DecodeFrom(octets, position);
            if (!this.Criticality.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        /// <summary>
        /// Enables PathLength exactly when the byte at position is 1 and disables it otherwise. An
        /// instance that already had it enabled therefore does not keep that setting for input
        /// without the element.
        /// </summary>
        private void CheckOptional(byte[] octets, int position)
        {
            if (ReadByte(octets, position) == 1)
            {
                this.PathLength.SetEnabled(true);
            }
            else
            {
                this.PathLength.SetEnabled(false);
            }
            this.optionalChecked = true;
        }

        internal Asn1ObjectIdentifier IsCertificateAuthority = new Asn1ObjectIdentifier();

        internal Asn1Element PathLength = new Asn1Element();

        internal Asn1OctetString Criticality = new Asn1OctetString();
    }

    /// <summary>
    /// List (tag 48) whose entries are all BasicConstraintsExtension sequences.
    /// </summary>
    internal sealed class BasicConstraintsList : Asn1Constructed
    {
        public BasicConstraintsList()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // Every child must be a BasicConstraintsExtension. The first one that is not throws
            // error 222 before the tag is passed, so nothing reaches octetWriter; an empty list
            // still passes the tag.
            for (int num = 0; num < this.Children.Count; num++)
            {
                if (!(this.Children[num] is BasicConstraintsExtension))
                {
                    throw new EdiException(222, "Type validation error in Extensions.");
                }
                ((BasicConstraintsExtension)this.Children[num]).Encode(writer);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        /// <summary>
        /// Returns a new BasicConstraintsExtension, so children made through it pass the type check
        /// in Encode.
        /// </summary>
        protected internal override Asn1Element CreateChild()
        {
            return new BasicConstraintsExtension();
        }
    }

    /// <summary>
    /// List (tag 48) of GeneralName entries, encoded in Children order.
    /// </summary>
    internal sealed class GeneralNameList : Asn1Constructed
    {
        public GeneralNameList()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // Any child that is not a GeneralName aborts the whole encode with error 222, and
            // nothing is written to octetWriter.
            for (int num = 0; num < this.Children.Count; num++)
            {
                if (!(this.Children[num] is GeneralName))
                {
                    throw new EdiException(222, "Type validation error in Extensions.");
                }
                ((GeneralName)this.Children[num]).Encode(writer);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        /// <summary>
        /// Returns a new GeneralName, the only child type Encode accepts.
        /// </summary>
        protected internal override Asn1Element CreateChild()
        {
            return new GeneralName();
        }
    }

    /// <summary>
    /// One alternative of a context-tagged name choice. The low four bits of the tag select the
    /// form, and NameValue holds the text form of the value.
    /// </summary>
    internal sealed class GeneralName : Asn1Element
    {
        public GeneralName()
        {
            // 160 is context tag [0], constructed. DecodeFrom later replaces ExpectedTag with the
            // form read from the data, ORed with 128.
            this.ExpectedTag = 160;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            writer.k(this.ExpectedTag);
            // The form is taken from the low nibble of ExpectedTag. With the constructor's 160 it
            // is 0, which reaches the default branch, so ExpectedTag must carry form 1, 2, 6 or 7
            // before encoding.
            this.NameType = this.ExpectedTag & 15;
            int num = this.ExpectedTag & 15;
            switch (num)
            {
            // Forms 1, 2 and 6 pass NameValue through StringUtil2.xu and write the resulting
            // bytes.
            case 1:
            case 2:
            case 6:
            {
                byte[] array = StringUtil2.xu(this.NameValue);
                writer.z(array);
                break;
            }
            case 7:
            {
                // Form 7 needs NameValue to yield exactly four pieces when split on ".". Any other
                // count throws, naming the value.
                string[] array2 = StringUtil2.Gx(this.NameValue, ".");
                if (array2.Length != 4)
                {
                    throw new EdiException(this.NameValue + " not supported");
                }
                byte[] array3 = new byte[4];
                array3[0] = (byte)(int.Parse(array2[0]) & 255);
                array3[1] = (byte)(int.Parse(array2[1]) & 255);
                array3[2] = (byte)(int.Parse(array2[2]) & 255);
                array3[3] = (byte)(int.Parse(array2[3]) & 255);
                writer.z(array3);
                break;
            }
            default:
                // Unsupported forms throw with the full ExpectedTag in the message, not just the
                // nibble.
                throw new EdiException("SubjectAltName:" + this.ExpectedTag + " not supported.");
            }
            octetWriter.T(writer.pF());
        }

        /// <summary>
        /// Overrides DecodeFrom instead of DecodeContent because the inner element type depends on
        /// the tag byte. That byte has to be read before anything else is parsed.
        /// </summary>
        public override int DecodeFrom(byte[] octets, int position)
        {
            // With no bytes left, nothing is changed and position is returned unchanged.
            if (position >= octets.Length)
            {
                return position;
            }
            // The start position is kept so that an incomplete inner decode can report no
            // progress.
            int position2 = position;
            Asn1Element element = null;
            // Form 0 decodes as OtherName, forms 1, 2 and 6 as IA5 strings, and form 7 as an octet
            // string. Any other nibble, as from a tag byte of 0x83, throws error 446.
            int num = ReadByte(octets, position) & 15;
            this.NameType = num;
            switch (num)
            {
            case 0:
                element = new OtherName();
                break;
            case 1:
                element = new Asn1Ia5String();
                break;
            case 2:
                element = new Asn1Ia5String();
                break;
            case 6:
                element = new Asn1Ia5String();
                break;
            case 7:
                element = new Asn1OctetString();
                break;
            default:
                throw new EdiException(446, "Error decoding.");
            }
            // ExpectedTag is rebuilt from the form with bit 128 set. A tag byte of 0x82 gives 130,
            // while a constructed 0xA0 gives 128.
            this.ExpectedTag = (num | 128);
            // The inner element is told to expect the exact byte that was read, so it accepts the
            // context-specific tag in place of its own universal one.
            element.SetExpectedTag(ReadByte(octets, position));
            position = element.DecodeFrom(octets, position);
            if (!element.Complete)
            {
                // Returns the original position rather than the advanced one, and leaves NameValue
                // as it was.
                return position2;
            }
            // For form 0 with this one type identifier, the name comes from the Content of
            // Content2.A. Other OtherName identifiers fall through to the general branch at the
            // end.
            if (num == 0 && ((OtherName)element).TypeId.OidValue.Equals("1.3.6.1.4.1.311.20.2.3"))
            {
                byte[] a = ((OtherName)element).Content2.A.Content;
                int num2 = 0;
                // num2 ends at the index of the first zero byte, or at the array length if there
                // is none. Bytes {97,98,0,99} therefore keep only the first two.
                for (num2 = 0; num2 < a.Length; num2++)
                {
                    if (a[num2] == 0)
                    {
                        break;
                    }
                }
                this.NameValue = StringUtil2.p(a, 0, num2);
            }
            else if (num == 7)
            {
                if (element.Content.Length != 4)
                {
                    throw new EdiException(446, "Error decoding.");
                }
                this.NameValue = string.Concat(new object[]
                {
                    (int)(element.Content[0] & 255),
                    ".",
                    (int)(element.Content[1] & 255),
                    ".",
                    (int)(element.Content[2] & 255),
                    ".",
                    (int)(element.Content[3] & 255)
                });
            }
            else
            {
                this.NameValue = StringUtil2.xh(element.Content);
            }
            // The header and content lengths are copied from the inner element, because this
            // wrapper never read a header of its own.
            this.HeaderLength = element.HeaderLength;
            this.ContentLength = element.ContentLength;
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal int NameType;

        internal string NameValue = "";
    }

    /// <summary>
    /// Sequence (tag 48) of a type identifier and an explicit [0] wrapper, Content2. The inner type
    /// of Content2 is chosen from that identifier when decoding.
    /// </summary>
    internal sealed class OtherName : Asn1Element
    {
        public OtherName()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // TypeId is written before Content2, the same order DecodeContent reads them.
            this.TypeId.Encode(writer);
            this.Content2.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.TypeId.DecodeFrom(octets, position);
            if (!this.TypeId.Complete)
            {
                return position;
            }
            // The identifier decides which fresh inner element, Asn1Utf8String or Asn1OctetString,
            // is passed to Content2.b together with the current position.
            if (this.TypeId.OidValue.Equals("1.3.6.1.4.1.311.20.2.3"))
            {
                position = this.Content2.b(octets, position, new Asn1Utf8String());
                if (!this.Content2.Complete)
                {
                    return position;
                }
            }
            else if (this.TypeId.OidValue.Equals("1.3.6.1.4.1.311.25.1"))
            {
                position = this.Content2.b(octets, position, new Asn1OctetString());
                if (!this.Content2.Complete)
                {
                    return position;
                }
            }
            else
            {
                new EdiException(224, "Unrecognized Content-Type object identifier " + this.TypeId.OidValue);
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal Asn1ObjectIdentifier TypeId = new Asn1ObjectIdentifier();

        /// <summary>
        /// Constructed with 160, context tag [0].
        /// </summary>
        internal Asn1ExplicitTag Content2 = new Asn1ExplicitTag(160);
    }

    /// <summary>
    /// List (tag 48) of object identifiers, encoded in Children order.
    /// </summary>
    internal sealed class KeyPurposeIdList : Asn1Constructed
    {
        public KeyPurposeIdList()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // A child that is not an Asn1ObjectIdentifier stops encoding with error 222 before the
            // tag is passed.
            for (int num = 0; num < this.Children.Count; num++)
            {
                if (!(this.Children[num] is Asn1ObjectIdentifier))
                {
                    throw new EdiException(222, "Type validation error in ExtKeyUsage.");
                }
                ((Asn1ObjectIdentifier)this.Children[num]).Encode(writer);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        /// <summary>
        /// Returns a new Asn1ObjectIdentifier, the only child type Encode accepts.
        /// </summary>
        protected internal override Asn1Element CreateChild()
        {
            return new Asn1ObjectIdentifier();
        }
    }

    /// <summary>
    /// Accepts tag 4 and parses the octet string's content as a CertificateInfo. It also keeps
    /// bytes obtained from that CertificateInfo through GetRawBytes.
    /// </summary>
    internal sealed class RawSignedData : Asn1Element
    {
        public RawSignedData()
        {
            this.ExpectedTag = 4;
        }

        protected internal override int DecodeContent(byte[] array, int position)
        {
            position = this.Certificate.DecodeFrom(array, position);
            position = base.DecodeEndOfContents(array, position);
            // rawBytes is assigned only here, so GetBytes returns null until DecodeContent has
            // run.
            this.rawBytes = this.Certificate.GetRawBytes(array);
            return position;
        }

        public byte[] GetBytes()
        {
            return this.rawBytes;
        }

        internal CertificateInfo Certificate = new CertificateInfo();

        private byte[] rawBytes;
    }

    /// <summary>
    /// Sequence (tag 48) of five required children read without completeness checks. These are
    /// followed by optional parts, each recognised by its leading tag byte.
    /// </summary>
    internal sealed class CertificateInfo : Asn1Element
    {
        public CertificateInfo()
        {
            this.ExpectedTag = 48;
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // The fixed children are read in the order Issuer, Algorithm, SubjectInfo, Number,
            // Time, each starting where the previous one stopped.
            position = this.Issuer.DecodeFrom(octets, position);
            position = this.Algorithm.DecodeFrom(octets, position);
            position = this.SubjectInfo.DecodeFrom(octets, position);
            position = this.Number.DecodeFrom(octets, position);
            position = this.Time.DecodeFrom(octets, position);
            // The optional parts are tested once each, and only in the order 48, 1, 2, 160, 161. A
            // part whose tag appears after a later one is not picked up by these tests.
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 48)
            {
                this.OptionalVersion = new CertificateOptionals();
                position = this.OptionalVersion.DecodeFrom(octets, position);
            }
            // A tag-1 part is read inline and assumes a one-byte length: tag and length are
            // skipped and a value byte of 255 means true. For example, 01 01 FF at position 40
            // sets BoolValue true and moves to 43.
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 1)
            {
                // At least two bytes must follow the tag byte; otherwise error 446 is thrown.
                if (position + 2 >= octets.Length)
                {
                    throw new EdiException(446, "Error decoding.");
                }
                position += 2;
                this.BoolValue = (octets[position] == 255);
                position++;
            }
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 2)
            {
                this.Serial = new Asn1BigInteger();
                position = this.Serial.DecodeFrom(octets, position);
            }
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 160)
            {
                this.ExtensionsTag = new ContextTagZero();
                position = this.ExtensionsTag.DecodeFrom(octets, position);
            }
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 161)
            {
                this.ExtendedTag = new ContextTagOne();
                position = this.ExtendedTag.DecodeFrom(octets, position);
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        /// <summary>
        /// Null unless a part with tag 48 was present.
        /// </summary>
        internal CertificateOptionals OptionalVersion;

        /// <summary>
        /// Stays false unless a tag-1 part was found with value byte 255.
        /// </summary>
        internal bool BoolValue;

        /// <summary>
        /// Null unless a tag-2 part followed the earlier parts.
        /// </summary>
        internal Asn1BigInteger Serial;

        /// <summary>
        /// Null unless a part with tag 160 was found.
        /// </summary>
        internal ContextTagZero ExtensionsTag;

        /// <summary>
        /// Null unless a part with tag 161 was found.
        /// </summary>
        internal ContextTagOne ExtendedTag;

        internal Asn1Integer Issuer = new Asn1Integer();

        internal Asn1ObjectIdentifier Algorithm = new Asn1ObjectIdentifier();

        internal AlgorithmParameters SubjectInfo = new AlgorithmParameters();

        internal Asn1BigInteger Number = new Asn1BigInteger();

        internal Asn1Time Time = new Asn1Time();
    }

    /// <summary>
    /// Sequence (tag 48) of an AlgorithmIdentifier and an octet string. DecodeContent moves through
    /// both without checking Complete.
    /// </summary>
    internal sealed class AlgorithmParameters : Asn1Element
    {
        public AlgorithmParameters()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // ParameterId is written before ParameterValue, the order DecodeContent reads them.
            this.ParameterId.Encode(writer);
            this.ParameterValue.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.ParameterId.DecodeFrom(octets, position);
            position = this.ParameterValue.DecodeFrom(octets, position);
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal AlgorithmIdentifier ParameterId = new AlgorithmIdentifier();

        internal Asn1OctetString ParameterValue = new Asn1OctetString();
    }

    /// <summary>
    /// Sequence (tag 48) of an optional integer and two optional implicitly tagged integers.
    /// </summary>
    internal sealed class CertificateOptionals : Asn1Element
    {
        public CertificateOptionals()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.VersionTag.Encode(writer);
            // Null members are left out. The context tag is set again before writing, so an
            // instance assigned from elsewhere still carries 128 or 129.
            if (this.IssuerUniqueId != null)
            {
                this.IssuerUniqueId.SetExpectedTag(128);
                this.IssuerUniqueId.Encode(writer);
            }
            if (this.SubjectUniqueId != null)
            {
                this.SubjectUniqueId.SetExpectedTag(129);
                this.SubjectUniqueId.Encode(writer);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // VersionTag is decoded only when the first byte is 2, the universal INTEGER tag, yet
            // Encode always writes it.
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 2)
            {
                position = this.VersionTag.DecodeFrom(octets, position);
            }
            // The two extra integers carry primitive context tags 128 ([0]) and 129 ([1]). Each is
            // created only when its tag byte is next, so otherwise it stays null.
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 128)
            {
                this.IssuerUniqueId = new Asn1Integer();
                this.IssuerUniqueId.SetExpectedTag(128);
                position = this.IssuerUniqueId.DecodeFrom(octets, position);
            }
            if (base.HasMoreData(octets, position) && ReadByte(octets, position) == 129)
            {
                this.SubjectUniqueId = new Asn1Integer();
                this.SubjectUniqueId.SetExpectedTag(129);
                position = this.SubjectUniqueId.DecodeFrom(octets, position);
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal Asn1Integer IssuerUniqueId;

        internal Asn1Integer SubjectUniqueId;

        internal Asn1Integer VersionTag = new Asn1Integer();
    }

    /// <summary>
    /// Only fixes the expected tag at 160, context [0] constructed. It adds no content decoding of
    /// its own.
    /// </summary>
    internal sealed class ContextTagZero : Asn1Element
    {
        public ContextTagZero()
        {
            this.ExpectedTag = 160;
        }
    }

    /// <summary>
    /// Only fixes the expected tag at 161, context [1] constructed. It adds no content decoding of
    /// its own.
    /// </summary>
    internal sealed class ContextTagOne : Asn1Element
    {
        public ContextTagOne()
        {
            this.ExpectedTag = 161;
        }
    }

    /// <summary>
    /// Sequence (tag 48) of three required children, then an optional [0] set and any trailing
    /// bytes. The trailing bytes are kept in payload so Encode can write them back.
    /// </summary>
    internal class SignedPayload : Asn1Element
    {
        public SignedPayload()
        {
            this.ExpectedTag = 48;
            // Padding starts disabled with tag 160. Decoding enables it only when the byte after
            // Footer is 160.
            this.Padding.SetEnabled(false);
            this.Padding.ExpectedTag = 160;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.Header.Encode(writer);
            this.Body.Encode(writer);
            this.Footer.Encode(writer);
            // Padding's tag is set back to 160 before writing, in case it was changed after
            // construction.
            if (this.Padding.IsEnabled())
            {
                this.Padding.SetExpectedTag(160);
                this.Padding.Encode(writer);
            }
            // Trailing bytes captured during decoding are written after the padding, so they are
            // preserved when the element is re-encoded.
            if (this.payload != null)
            {
                writer.z(this.payload);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // num marks the end of this element's content. It is taken from ContentLength before
            // the children move position.
            int num = position + this.ContentLength;
            position = this.Header.DecodeFrom(octets, position);
            if (!this.Header.Complete)
            {
                return position;
            }
            position = this.Body.DecodeFrom(octets, position);
            if (!this.Body.Complete)
            {
                return position;
            }
            position = this.Footer.DecodeFrom(octets, position);
            if (!this.Footer.Complete)
            {
                return position;
            }
            // If the three children fill the content exactly, there is no padding or trailing data
            // to look for.
            if (position == num)
            {
                position = base.DecodeEndOfContents(octets, position);
                return position;
            }
            // As with the other one-shot peeks, running out of buffer returns without setting
            // paddingChecked.
            if (!this.paddingChecked)
            {
                if (position >= octets.Length)
                {
                    return position;
                }
                this.CheckPadding(octets, position);
            }
            if (this.Padding.IsEnabled())
            {
                position = this.Padding.DecodeFrom(octets, position);
            }
            // Bytes left between position and num are passed to StringUtil2.a and the result is
            // kept in payload. For example, content ending at 60 with position at 52 hands over 8
            // bytes. The num <= octets.Length test stops this from reaching past the buffer.
            if (position < num && num <= octets.Length)
            {
                this.payload = StringUtil2.a(octets, position, num - position);
                position = num;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        /// <summary>
        /// Enables Padding only on byte 160. Unlike CheckOptional it never disables it, so a
        /// setting made earlier is kept.
        /// </summary>
        private void CheckPadding(byte[] octets, int position)
        {
            if (ReadByte(octets, position) == 160)
            {
                this.Padding.SetEnabled(true);
            }
            this.paddingChecked = true;
        }

        internal byte[] payload;

        private bool paddingChecked;

        internal PfxVersion Header = new PfxVersion();

        internal EmptyNodeTag Body = new EmptyNodeTag();

        internal EmptyIntegerNode Footer = new EmptyIntegerNode();

        internal RawAttributeSet Padding = new RawAttributeSet();
    }

    /// <summary>
    /// Adds nothing to Asn1OctetString. It gives SignedPayload.Footer its own type.
    /// </summary>
    internal sealed class EmptyIntegerNode : Asn1OctetString
    {
    }

    /// <summary>
    /// Adds nothing to AlgorithmIdentifier. It gives SignedPayload.Body its own type.
    /// </summary>
    internal sealed class EmptyNodeTag : AlgorithmIdentifier
    {
    }

    internal sealed partial class RsaPrivateKey : Asn1Element
    {
        /// <summary>
        /// Sequence (tag 48) of a version and eight big integers in fixed order, optionally
        /// followed by a list of OtherPrimeInfo entries.
        /// </summary>
        public RsaPrivateKey()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.Version.Encode(writer);
            this.Modulus.Encode(writer);
            this.PublicExponent.Encode(writer);
            this.PrivateExponent.Encode(writer);
            this.Prime1.Encode(writer);
            this.Prime2.Encode(writer);
            this.Exponent1.Encode(writer);
            this.Exponent2.Encode(writer);
            this.Coefficient.Encode(writer);
            // OtherPrimeInfos is written only when enabled, and its tag is set to 160 just before
            // writing.
            if (this.OtherPrimeInfos.IsEnabled())
            {
                this.OtherPrimeInfos.SetExpectedTag(160);
                this.OtherPrimeInfos.Encode(writer);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // Each field is read only after the previous one is Complete. The first incomplete
            // field ends the method with the position reached.
            position = this.Version.DecodeFrom(octets, position);
            if (!this.Version.Complete)
            {
                return position;
            }
            position = this.Modulus.DecodeFrom(octets, position);
            if (!this.Modulus.Complete)
            {
                return position;
            }
            position = this.PublicExponent.DecodeFrom(octets, position);
            if (!this.PublicExponent.Complete)
            {
                return position;
            }
            position = this.PrivateExponent.DecodeFrom(octets, position);
            if (!this.PrivateExponent.Complete)
            {
                return position;
            }
            position = this.Prime1.DecodeFrom(octets, position);
            if (!this.Prime1.Complete)
            {
                return position;
            }
            position = this.Prime2.DecodeFrom(octets, position);
            if (!this.Prime2.Complete)
            {
                return position;
            }
            position = this.Exponent1.DecodeFrom(octets, position);
            if (!this.Exponent1.Complete)
            {
                return position;
            }
            position = this.Exponent2.DecodeFrom(octets, position);
            if (!this.Exponent2.Complete)
            {
                return position;
            }
            position = this.Coefficient.DecodeFrom(octets, position);
            if (!this.Coefficient.Complete)
            {
                return position;
            }
            if (!this.otherPrimesChecked)
            {
                // When the buffer ends right after Coefficient, the element is finished at once
                // without the optional list, and otherPrimesChecked stays false.
                if (position >= octets.Length)
                {
                    return base.DecodeEndOfContents(octets, position);
                }
                this.CheckOtherPrimes(octets, position);
            }
            // OtherPrimeInfos is decoded only if the peeked byte was 48.
            if (this.OtherPrimeInfos.IsEnabled())
            {
                position = this.OtherPrimeInfos.DecodeFrom(octets, position);
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        /// <summary>
        /// Enables the list only on byte 48 and never disables it. It records that the check was
        /// made so it runs at most once per instance.
        /// </summary>
        private void CheckOtherPrimes(byte[] octets, int position)
        {
            if (ReadByte(octets, position) == 48)
            {
                this.OtherPrimeInfos.SetEnabled(true);
            }
            this.otherPrimesChecked = true;
        }

        internal PfxVersion Version = new PfxVersion();

        internal Asn1BigInteger Modulus = new Asn1BigInteger();

        internal Asn1BigInteger PublicExponent = new Asn1BigInteger();

        internal Asn1BigInteger PrivateExponent = new Asn1BigInteger();

        internal Asn1BigInteger Prime1 = new Asn1BigInteger();

        internal Asn1BigInteger Prime2 = new Asn1BigInteger();

        internal Asn1BigInteger Exponent1 = new Asn1BigInteger();

        internal Asn1BigInteger Exponent2 = new Asn1BigInteger();

        internal Asn1BigInteger Coefficient = new Asn1BigInteger();

        internal OtherPrimeInfoList OtherPrimeInfos = new OtherPrimeInfoList();

        private bool otherPrimesChecked;
    }

    /// <summary>
    /// List (tag 48) of OtherPrimeInfo sequences, encoded in Children order.
    /// </summary>
    internal sealed class OtherPrimeInfoList : Asn1Constructed
    {
        public OtherPrimeInfoList()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // Any child of another type throws error 222 before the tag is passed, so nothing is
            // written.
            for (int num = 0; num < this.Children.Count; num++)
            {
                if (!(this.Children[num] is OtherPrimeInfo))
                {
                    throw new EdiException(222, "Type validation error in OtherPrimeInfos.");
                }
                ((OtherPrimeInfo)this.Children[num]).Encode(writer);
            }
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        /// <summary>
        /// Returns a new OtherPrimeInfo, the only child type Encode accepts.
        /// </summary>
        protected internal override Asn1Element CreateChild()
        {
            return new OtherPrimeInfo();
        }
    }

    /// <summary>
    /// Sequence (tag 48) of three Asn1Integer values, read and written in the order PrimeValue,
    /// Exponent, Coefficient. Decoding stops at the first incomplete one.
    /// </summary>
    internal sealed class OtherPrimeInfo : Asn1Element
    {
        public OtherPrimeInfo()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.PrimeValue.Encode(writer);
            this.Exponent.Encode(writer);
            this.Coefficient.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.PrimeValue.DecodeFrom(octets, position);
            if (!this.PrimeValue.Complete)
            {
                return position;
            }
            position = this.Exponent.DecodeFrom(octets, position);
            if (!this.Exponent.Complete)
            {
                return position;
            }
            position = this.Coefficient.DecodeFrom(octets, position);
            if (!this.Coefficient.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal Asn1Integer PrimeValue = new Asn1Integer();

        internal Asn1Integer Exponent = new Asn1Integer();

        internal Asn1Integer Coefficient = new Asn1Integer();
    }

    /// <summary>
    /// Adds nothing to Asn1BigInteger.
    /// </summary>
    internal sealed class ZeroInteger : Asn1BigInteger
    {
    }

    /// <summary>
    /// Sequence (tag 48) of two big integers, First then Second. Decoding returns early if either
    /// is incomplete.
    /// </summary>
    internal sealed class IntegerPair : Asn1Element
    {
        public IntegerPair()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.First.Encode(writer);
            this.Second.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.First.DecodeFrom(octets, position);
            if (!this.First.Complete)
            {
                return position;
            }
            position = this.Second.DecodeFrom(octets, position);
            if (!this.Second.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal Asn1BigInteger First = new Asn1BigInteger();

        internal Asn1BigInteger Second = new Asn1BigInteger();
    }

    /// <summary>
    /// Sequence (tag 48) of three big integers, Alpha, Beta, Gamma, in that order. Decoding stops
    /// at the first incomplete one.
    /// </summary>
    internal sealed class IntegerTriple : Asn1Element
    {
        public IntegerTriple()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.Alpha.Encode(writer);
            this.Beta.Encode(writer);
            this.Gamma.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.Alpha.DecodeFrom(octets, position);
            if (!this.Alpha.Complete)
            {
                return position;
            }
            position = this.Beta.DecodeFrom(octets, position);
            if (!this.Beta.Complete)
            {
                return position;
            }
            position = this.Gamma.DecodeFrom(octets, position);
            if (!this.Gamma.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal Asn1BigInteger Alpha = new Asn1BigInteger();

        internal Asn1BigInteger Beta = new Asn1BigInteger();

        internal Asn1BigInteger Gamma = new Asn1BigInteger();
    }

    /// <summary>
    /// Encode-only element built entirely from PublicKey. It uses three scratch writers, and
    /// ExpectedTag is not passed to any of them.
    /// </summary>
    internal sealed class SubjectPublicKeyInfo : Asn1Element
    {
        public SubjectPublicKeyInfo()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // The first writer gets the fixed dotted identifier string and then the value returned
            // by PublicKey.w().
            writer.pK();
            writer.Ga("1.2.840.10045.2.1");
            writer.Ga(this.PublicKey.w());
            Asn1Reader keyWriter = new Asn1Reader();
            // The second writer gets the value 1, then PublicKey.m passed with 4.
            keyWriter.pK();
            keyWriter.GG(1);
            keyWriter.i(this.PublicKey.m, 4);
            // The part tagged 161, built from PublicKey.R(false), is added only when both f and L
            // are non-null and non-empty.
            if (this.PublicKey.f != null && this.PublicKey.L != null && this.PublicKey.f.Length != 0 && this.PublicKey.L.Length != 0)
            {
                byte[] array = this.PublicKey.R(false);
                Asn1Reader publicKeyWriter = new Asn1Reader();
                publicKeyWriter.Gf(161);
                publicKeyWriter.vo(array, 3);
                publicKeyWriter.pw();
                keyWriter.GQ(publicKeyWriter);
            }
            // The outer writer gets the value 0, then the first writer's result, then the second
            // writer's result passed with 4. Its result is what reaches octetWriter.
            Asn1Reader outerWriter = new Asn1Reader();
            outerWriter.pK();
            outerWriter.GG(0);
            outerWriter.T(writer.pF());
            outerWriter.i(keyWriter.pr(), 4);
            octetWriter.T(outerWriter.pF());
        }

        /// <summary>
        /// Has no initializer and must be assigned before Encode, which dereferences it straight
        /// away.
        /// </summary>
        internal SshKeyBlob PublicKey;
    }

    /// <summary>
    /// Sequence (tag 48) of a modulus and a public exponent. Decoding returns early if either is
    /// incomplete.
    /// </summary>
    internal sealed class RsaPublicKey : Asn1Element
    {
        public RsaPublicKey()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.Modulus.Encode(writer);
            this.PublicExponent.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.Modulus.DecodeFrom(octets, position);
            if (!this.Modulus.Complete)
            {
                return position;
            }
            position = this.PublicExponent.DecodeFrom(octets, position);
            if (!this.PublicExponent.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal Asn1BigInteger Modulus = new Asn1BigInteger();

        internal Asn1BigInteger PublicExponent = new Asn1BigInteger();
    }

    /// <summary>
    /// Encode-only element written by hand from AttributeOid, AttributeValue and optional
    /// extraBytes.
    /// </summary>
    internal sealed class PkcsAttribute : Asn1Element
    {
        public PkcsAttribute()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            // The flag is true only when extraBytes is non-null and non-empty. It gives the value
            // 1 rather than 0, and it decides whether extraBytes is written with 129 after
            // AttributeValue.
            bool flag = this.extraBytes != null && this.extraBytes.Length != 0;
            int value = flag ? 1 : 0;
            Asn1Reader writer = new Asn1Reader();
            writer.pl();
            writer.GG(value);
            writer.pl();
            writer.Ga(this.AttributeOid);
            writer.pv();
            writer.Gf(4);
            writer.i(this.AttributeValue, 4);
            writer.pw();
            if (flag)
            {
                writer.i(this.extraBytes, 129);
            }
            writer.pv();
            octetWriter.T(writer.pF());
        }

        /// <summary>
        /// AttributeOid, AttributeValue and extraBytes are only read by Encode; nothing in this
        /// class assigns them.
        /// </summary>
        internal string AttributeOid;

        internal byte[] AttributeValue;

        internal byte[] extraBytes;
    }

    /// <summary>
    /// Sequence (tag 48) of a ParameterSequence, an AlgorithmIdentifier and a bit string. Decoding
    /// stops at the first incomplete one.
    /// </summary>
    internal sealed class EncryptionInfo : Asn1Element
    {
        public EncryptionInfo()
        {
            this.ExpectedTag = 48;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            // KeyInfo, Parameters and Signature are written in the same order DecodeContent reads
            // them.
            this.KeyInfo.Encode(writer);
            this.Parameters.Encode(writer);
            this.Signature.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            position = this.KeyInfo.DecodeFrom(octets, position);
            if (!this.KeyInfo.Complete)
            {
                return position;
            }
            position = this.Parameters.DecodeFrom(octets, position);
            if (!this.Parameters.Complete)
            {
                return position;
            }
            position = this.Signature.DecodeFrom(octets, position);
            if (!this.Signature.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal ParameterSequence KeyInfo = new ParameterSequence();

        internal AlgorithmIdentifier Parameters = new AlgorithmIdentifier();

        internal Asn1BitString Signature = new Asn1BitString();
    }

    /// <summary>
    /// Sequence (tag 48) of four required children: a version, a ContentInfoData, a
    /// CsrPublicKeyInfo and a set tagged 160.
    /// </summary>
    internal sealed class ParameterSequence : Asn1Element
    {
        public ParameterSequence()
        {
            this.ExpectedTag = 48;
            // Validity is given tag 160, context [0], so decoding looks for that byte in place of
            // its default tag.
            this.Validity.ExpectedTag = 160;
        }

        public override void Encode(Asn1Reader octetWriter)
        {
            Asn1Reader writer = new Asn1Reader();
            this.Algorithm.Encode(writer);
            this.Attributes.Encode(writer);
            this.Issuer.Encode(writer);
            this.Validity.Encode(writer);
            writer.k(this.ExpectedTag);
            octetWriter.T(writer.pF());
        }

        protected internal override int DecodeContent(byte[] octets, int position)
        {
            // Each child must be Complete before the next is read, and the end of contents is
            // checked only after all four.
            position = this.Algorithm.DecodeFrom(octets, position);
            if (!this.Algorithm.Complete)
            {
                return position;
            }
            position = this.Attributes.DecodeFrom(octets, position);
            if (!this.Attributes.Complete)
            {
                return position;
            }
            position = this.Issuer.DecodeFrom(octets, position);
            if (!this.Issuer.Complete)
            {
                return position;
            }
            position = this.Validity.DecodeFrom(octets, position);
            if (!this.Validity.Complete)
            {
                return position;
            }
            position = base.DecodeEndOfContents(octets, position);
            return position;
        }

        internal PfxVersion Algorithm = new PfxVersion();

        internal ContentInfoData Attributes = new ContentInfoData();

        internal CsrPublicKeyInfo Issuer = new CsrPublicKeyInfo();

        internal RawAttributeSet Validity = new RawAttributeSet();
    }
}
