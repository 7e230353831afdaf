/*
 * Defines one Protocol Buffers message and the code to encode, decode, copy, merge and compare it.
 * The message has three plain scalars (an int, an enum and a bool), four sub-messages of one
 * shared type, a JetonProto, a Timestamp and six optional strings sent inside wrapper messages.
 * InternalWriteTo and CalculateSize must agree field for field, because a nested copy of this
 * message is length-prefixed with CalculateSize's result. InternalMergeFrom parses with the same
 * rules as MergeFrom(other). Scalars are overwritten, sub-messages are merged into any instance
 * already present, and tags it does not match are kept in _unknownFields so they are written back
 * out.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;

namespace TelbeZa.RPC;

/// <summary>
/// The debugger shows the JSON text from ToString, without surrounding quotes (nq).
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class InitialiserExpeditionRequest : IMessage<InitialiserExpeditionRequest>, IBufferMessage
{
    private static readonly MessageParser<InitialiserExpeditionRequest> _parser = new(() => new InitialiserExpeditionRequest());
    /// <summary>
    /// Holds fields read from the wire whose tags this class does not match; it stays null until
    /// the first such field arrives, and it is written after all known fields.
    /// </summary>
    private UnknownFieldSet _unknownFields;

    /// <summary>
    /// Each FieldNumber constant is the protobuf field number; the wire tags used below are that
    /// number shifted left by three, plus the wire type.
    /// </summary>
    public const int IdExpeditionFieldNumber = 1;
    private int _idExpedition;

    public const int ParallelisationFieldNumber = 2;
    /// <summary>
    /// Stored as an enum but encoded as its int value; 0 is the proto3 default and is never
    /// written, hashed or merged.
    /// </summary>
    private EnumParallelisationProto _parallelisation;

    public const int GpConfigurationFieldNumber = 3;
    /// <summary>
    /// This field and the three after it share the type GroupePersistantBinaireProto; null means
    /// the field is absent.
    /// </summary>
    private GroupePersistantBinaireProto _gpConfiguration;

    public const int GpInfoCompteFieldNumber = 4;
    private GroupePersistantBinaireProto _gpInfoCompte;

    public const int ServeurSmtpDicoFieldNumber = 5;
    private GroupePersistantBinaireProto _serveurSmtpDico;

    public const int IdentifiantConnexionDicoFieldNumber = 6;
    private GroupePersistantBinaireProto _identifiantConnexionDico;

    public const int CheminCenterFieldNumber = 7;
    /// <summary>
    /// Wrapper codec for field 7: tag 58 is (7 &lt;&lt; 3) | 2, the length-delimited wire type,
    /// since the string travels inside a wrapper message. Null means absent, and an empty string is
    /// still a present value.
    /// </summary>
    private static readonly FieldCodec<string> _single_cheminCenter_codec = FieldCodec.ForClassWrapper<string>(58);
    private string cheminCenter_;

    public const int LauncherIdFieldNumber = 8;
    private static readonly FieldCodec<string> _single_launcherId_codec = FieldCodec.ForClassWrapper<string>(66);
    private string launcherId_;

    public const int SchedulesIdFieldNumber = 9;
    private static readonly FieldCodec<string> _single_schedulesId_codec = FieldCodec.ForClassWrapper<string>(74);
    private string schedulesId_;

    public const int SchedulesNameFieldNumber = 10;
    private static readonly FieldCodec<string> _single_schedulesName_codec = FieldCodec.ForClassWrapper<string>(82);
    private string schedulesName_;

    public const int SchedulesStartDateTimeFieldNumber = 11;
    /// <summary>
    /// Well-known Timestamp message; null means no start time was sent.
    /// </summary>
    private Timestamp _schedulesStartDateTime;

    public const int CheminLogErreurSecondaireFieldNumber = 12;
    private static readonly FieldCodec<string> _single_cheminLogErreurSecondaire_codec = FieldCodec.ForClassWrapper<string>(98);
    private string cheminLogErreurSecondaire_;

    public const int IsAvecBOMFieldNumber = 13;
    /// <summary>
    /// proto3 bool: false is the default, so only true is written, counted or merged.
    /// </summary>
    private bool _isAvecBOM;

    public const int JetonFieldNumber = 14;
    private JetonProto _jeton;

    public const int AuditGuidFieldNumber = 15;
    private static readonly FieldCodec<string> _single_auditGuid_codec = FieldCodec.ForClassWrapper<string>(122);
    private string auditGuid_;

    /// <summary>
    /// Shared parser that builds a fresh instance with the lambda above and fills it through
    /// MergeFrom.
    /// </summary>
    [DebuggerNonUserCode]
    public static MessageParser<InitialiserExpeditionRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Reflection descriptor, taken as entry 2 of the message types in ExpeditionReflection's file
    /// descriptor; this index must follow the order of messages there.
    /// </summary>
    [DebuggerNonUserCode]
    public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor { get { return global::TelbeZa.RPC.ExpeditionReflection.Descriptor.MessageTypes[2]; } }

    [DebuggerNonUserCode]
    global::Google.Protobuf.Reflection.MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

    [DebuggerNonUserCode]
    public InitialiserExpeditionRequest() {}

    /// <summary>
    /// Deep copy: sub-messages and the Timestamp are cloned, so edits to the copy do not reach
    /// other. The null-conditional keeps absent fields absent, and strings are shared because .NET
    /// strings are immutable.
    /// </summary>
    [DebuggerNonUserCode]
    public InitialiserExpeditionRequest(InitialiserExpeditionRequest other) : this()
    {
        _idExpedition = other._idExpedition;
        _parallelisation = other._parallelisation;
        _gpConfiguration = other._gpConfiguration?.Clone();
        _gpInfoCompte = other._gpInfoCompte?.Clone();
        _serveurSmtpDico = other._serveurSmtpDico?.Clone();
        _identifiantConnexionDico = other._identifiantConnexionDico?.Clone();
        cheminCenter_ = other.cheminCenter_;
        launcherId_ = other.launcherId_;
        schedulesId_ = other.schedulesId_;
        schedulesName_ = other.schedulesName_;
        _schedulesStartDateTime = other._schedulesStartDateTime?.Clone();
        cheminLogErreurSecondaire_ = other.cheminLogErreurSecondaire_;
        _isAvecBOM = other._isAvecBOM;
        _jeton = other._jeton?.Clone();
        auditGuid_ = other.auditGuid_;
        // The static Clone is used so that a source without unknown fields gives a copy without
        // them.
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    public InitialiserExpeditionRequest Clone()
    {
        // Only as deep as the copy constructor above.
        return new InitialiserExpeditionRequest(this);
    }

    [DebuggerNonUserCode]
    public int IdExpedition
    {
        get { return _idExpedition; }
        set { _idExpedition = value; }
    }

    [DebuggerNonUserCode]
    public EnumParallelisationProto Parallelisation
    {
        get { return _parallelisation; }
        set { _parallelisation = value; }
    }

    [DebuggerNonUserCode]
    public GroupePersistantBinaireProto GpConfiguration
    {
        get { return _gpConfiguration; }
        set { _gpConfiguration = value; }
    }

    [DebuggerNonUserCode]
    public GroupePersistantBinaireProto GpInfoCompte
    {
        get { return _gpInfoCompte; }
        set { _gpInfoCompte = value; }
    }

    [DebuggerNonUserCode]
    public GroupePersistantBinaireProto ServeurSmtpDico
    {
        get { return _serveurSmtpDico; }
        set { _serveurSmtpDico = value; }
    }

    [DebuggerNonUserCode]
    public GroupePersistantBinaireProto IdentifiantConnexionDico
    {
        get { return _identifiantConnexionDico; }
        set { _identifiantConnexionDico = value; }
    }

    /// <summary>
    /// Setting null makes the field absent, while "" keeps it present with an empty value; the two
    /// differ on the wire and in Equals.
    /// </summary>
    [DebuggerNonUserCode]
    public string CheminCenter
    {
        get { return cheminCenter_; }
        set { cheminCenter_ = value; }
    }

    [DebuggerNonUserCode]
    public string LauncherId
    {
        get { return launcherId_; }
        set { launcherId_ = value; }
    }

    [DebuggerNonUserCode]
    public string SchedulesId
    {
        get { return schedulesId_; }
        set { schedulesId_ = value; }
    }

    [DebuggerNonUserCode]
    public string SchedulesName
    {
        get { return schedulesName_; }
        set { schedulesName_ = value; }
    }

    [DebuggerNonUserCode]
    public Timestamp SchedulesStartDateTime
    {
        get { return _schedulesStartDateTime; }
        set { _schedulesStartDateTime = value; }
    }

    [DebuggerNonUserCode]
    public string CheminLogErreurSecondaire
    {
        get { return cheminLogErreurSecondaire_; }
        set { cheminLogErreurSecondaire_ = value; }
    }

    [DebuggerNonUserCode]
    public bool IsAvecBOM
    {
        get { return _isAvecBOM; }
        set { _isAvecBOM = value; }
    }

    [DebuggerNonUserCode]
    public JetonProto Jeton
    {
        get { return _jeton; }
        set { _jeton = value; }
    }

    [DebuggerNonUserCode]
    public string AuditGuid
    {
        get { return auditGuid_; }
        set { auditGuid_ = value; }
    }

    [DebuggerNonUserCode]
    public override bool Equals(object other)
    {
        // Any object that is not this type, and null, becomes null through 'as' and so compares
        // unequal.
        return Equals(other as InitialiserExpeditionRequest);
    }

    [DebuggerNonUserCode]
    public bool Equals(InitialiserExpeditionRequest other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        // Message fields use object.Equals, so two nulls match and null never matches a present
        // value.
        if (IdExpedition != other.IdExpedition) return false;
        if (Parallelisation != other.Parallelisation) return false;
        if (!object.Equals(GpConfiguration, other.GpConfiguration)) return false;
        if (!object.Equals(GpInfoCompte, other.GpInfoCompte)) return false;
        if (!object.Equals(ServeurSmtpDico, other.ServeurSmtpDico)) return false;
        if (!object.Equals(IdentifiantConnexionDico, other.IdentifiantConnexionDico)) return false;
        // Wrapper strings compare with ==, which is ordinal value equality and treats null and ""
        // as different.
        if (CheminCenter != other.CheminCenter) return false;
        if (LauncherId != other.LauncherId) return false;
        if (SchedulesId != other.SchedulesId) return false;
        if (SchedulesName != other.SchedulesName) return false;
        if (!object.Equals(SchedulesStartDateTime, other.SchedulesStartDateTime)) return false;
        if (CheminLogErreurSecondaire != other.CheminLogErreurSecondaire) return false;
        if (IsAvecBOM != other.IsAvecBOM) return false;
        if (!object.Equals(Jeton, other.Jeton)) return false;
        if (AuditGuid != other.AuditGuid) return false;
        // Unknown fields count too, so two messages parsed from different bytes can differ here
        // even when every property matches.
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    public override int GetHashCode()
    {
        // XORs the hashes of non-default fields onto a start of 1, so messages equal under Equals
        // hash alike. Example: with only IdExpedition = 5 set, hash is 1 ^ 5 = 4, as
        // int.GetHashCode returns the value itself.
        int hash = 1;
        if (IdExpedition != 0) hash ^= IdExpedition.GetHashCode();
        if (Parallelisation != 0) hash ^= Parallelisation.GetHashCode();
        if (_gpConfiguration != null) hash ^= GpConfiguration.GetHashCode();
        if (_gpInfoCompte != null) hash ^= GpInfoCompte.GetHashCode();
        if (_serveurSmtpDico != null) hash ^= ServeurSmtpDico.GetHashCode();
        if (_identifiantConnexionDico != null) hash ^= IdentifiantConnexionDico.GetHashCode();
        if (cheminCenter_ != null) hash ^= CheminCenter.GetHashCode();
        if (launcherId_ != null) hash ^= LauncherId.GetHashCode();
        if (schedulesId_ != null) hash ^= SchedulesId.GetHashCode();
        if (schedulesName_ != null) hash ^= SchedulesName.GetHashCode();
        if (_schedulesStartDateTime != null) hash ^= SchedulesStartDateTime.GetHashCode();
        if (cheminLogErreurSecondaire_ != null) hash ^= CheminLogErreurSecondaire.GetHashCode();
        if (IsAvecBOM != false) hash ^= IsAvecBOM.GetHashCode();
        if (_jeton != null) hash ^= Jeton.GetHashCode();
        if (auditGuid_ != null) hash ^= AuditGuid.GetHashCode();
        if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [DebuggerNonUserCode]
    public override string ToString()
    {
        // Produces diagnostic JSON, which the DebuggerDisplay attribute on the class also shows.
        return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    public void WriteTo(CodedOutputStream output)
    {
        // WriteRawMessage leads back to InternalWriteTo below.
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // Fields go out in ascending field number, and every tag here is below 128, so each takes
        // one byte. Example: IdExpedition = 300 writes tag 8 and then the two varint bytes of 300,
        // three bytes in all.
        if (IdExpedition != 0)
        {
            output.WriteRawTag(8);
            output.WriteInt32(IdExpedition);
        }
        // WriteEnum encodes like int32, so a negative enum value would take a ten-byte varint.
        if (Parallelisation != 0)
        {
            output.WriteRawTag(16);
            output.WriteEnum((int)Parallelisation);
        }
        // Message fields write the tag, then a length from the sub-message's CalculateSize, then
        // its body; a present but empty sub-message still costs a tag and a zero length.
        if (_gpConfiguration != null)
        {
            output.WriteRawTag(26);
            output.WriteMessage(GpConfiguration);
        }
        if (_gpInfoCompte != null)
        {
            output.WriteRawTag(34);
            output.WriteMessage(GpInfoCompte);
        }
        if (_serveurSmtpDico != null)
        {
            output.WriteRawTag(42);
            output.WriteMessage(ServeurSmtpDico);
        }
        if (_identifiantConnexionDico != null)
        {
            output.WriteRawTag(50);
            output.WriteMessage(IdentifiantConnexionDico);
        }
        if (cheminCenter_ != null)
        {
            // The codec writes tag 58 and the length-delimited wrapper; because the guard is only
            // a null check, an empty string is still sent and reads back as present.
            _single_cheminCenter_codec.WriteTagAndValue(ref output, CheminCenter);
        }
        if (launcherId_ != null)
        {
            _single_launcherId_codec.WriteTagAndValue(ref output, LauncherId);
        }
        if (schedulesId_ != null)
        {
            _single_schedulesId_codec.WriteTagAndValue(ref output, SchedulesId);
        }
        if (schedulesName_ != null)
        {
            _single_schedulesName_codec.WriteTagAndValue(ref output, SchedulesName);
        }
        if (_schedulesStartDateTime != null)
        {
            output.WriteRawTag(90);
            output.WriteMessage(SchedulesStartDateTime);
        }
        if (cheminLogErreurSecondaire_ != null)
        {
            _single_cheminLogErreurSecondaire_codec.WriteTagAndValue(ref output, CheminLogErreurSecondaire);
        }
        if (IsAvecBOM != false)
        {
            // Tag 104 is (13 << 3) | 0, a varint, and true is written as the single byte 1.
            output.WriteRawTag(104);
            output.WriteBool(IsAvecBOM);
        }
        if (_jeton != null)
        {
            output.WriteRawTag(114);
            output.WriteMessage(Jeton);
        }
        if (auditGuid_ != null)
        {
            _single_auditGuid_codec.WriteTagAndValue(ref output, AuditGuid);
        }
        // Unknown fields go last, so bytes this class could not interpret survive a round trip.
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode]
    public int CalculateSize()
    {
        // Must total exactly what InternalWriteTo emits; the leading 1 in each term is the
        // one-byte tag.
        int size = 0;
        if (IdExpedition != 0)
        {
            // Example: IdExpedition = 300 adds 1 + 2 = 3, while a negative value adds 1 + 10 = 11.
            size += 1 + CodedOutputStream.ComputeInt32Size(IdExpedition);
        }
        if (Parallelisation != 0)
        {
            size += 1 + CodedOutputStream.ComputeEnumSize((int)Parallelisation);
        }
        if (_gpConfiguration != null)
        {
            // ComputeMessageSize counts the length prefix as well as the body.
            size += 1 + CodedOutputStream.ComputeMessageSize(GpConfiguration);
        }
        if (_gpInfoCompte != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(GpInfoCompte);
        }
        if (_serveurSmtpDico != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(ServeurSmtpDico);
        }
        if (_identifiantConnexionDico != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(IdentifiantConnexionDico);
        }
        if (cheminCenter_ != null)
        {
            // CalculateSizeWithTag already counts the tag byte, so no 1 is added here.
            size += _single_cheminCenter_codec.CalculateSizeWithTag(CheminCenter);
        }
        if (launcherId_ != null)
        {
            size += _single_launcherId_codec.CalculateSizeWithTag(LauncherId);
        }
        if (schedulesId_ != null)
        {
            size += _single_schedulesId_codec.CalculateSizeWithTag(SchedulesId);
        }
        if (schedulesName_ != null)
        {
            size += _single_schedulesName_codec.CalculateSizeWithTag(SchedulesName);
        }
        if (_schedulesStartDateTime != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(SchedulesStartDateTime);
        }
        if (cheminLogErreurSecondaire_ != null)
        {
            size += _single_cheminLogErreurSecondaire_codec.CalculateSizeWithTag(CheminLogErreurSecondaire);
        }
        if (IsAvecBOM != false)
        {
            // One tag byte plus one byte for the bool value.
            size += 1 + 1;
        }
        if (_jeton != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(Jeton);
        }
        if (auditGuid_ != null)
        {
            size += _single_auditGuid_codec.CalculateSizeWithTag(AuditGuid);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [DebuggerNonUserCode]
    public void MergeFrom(InitialiserExpeditionRequest other)
    {
        // A null source leaves this message unchanged.
        if (other == null)
        {
            return;
        }
        // Scalars overwrite only when the source holds a non-default value, so a 0 or false in
        // other never clears a value set here.
        if (other.IdExpedition != 0)
        {
            IdExpedition = other.IdExpedition;
        }
        if (other.Parallelisation != 0)
        {
            Parallelisation = other.Parallelisation;
        }
        // Sub-messages merge field by field into this side's instance instead of replacing it. A
        // new empty instance is created when this side has none, so other's object is never
        // shared.
        if (other._gpConfiguration != null)
        {
            if (_gpConfiguration == null)
            {
                GpConfiguration = new GroupePersistantBinaireProto();
            }
            GpConfiguration.MergeFrom(other.GpConfiguration);
        }
        if (other._gpInfoCompte != null)
        {
            if (_gpInfoCompte == null)
            {
                GpInfoCompte = new GroupePersistantBinaireProto();
            }
            GpInfoCompte.MergeFrom(other.GpInfoCompte);
        }
        if (other._serveurSmtpDico != null)
        {
            if (_serveurSmtpDico == null)
            {
                ServeurSmtpDico = new GroupePersistantBinaireProto();
            }
            ServeurSmtpDico.MergeFrom(other.ServeurSmtpDico);
        }
        if (other._identifiantConnexionDico != null)
        {
            if (_identifiantConnexionDico == null)
            {
                IdentifiantConnexionDico = new GroupePersistantBinaireProto();
            }
            IdentifiantConnexionDico.MergeFrom(other.IdentifiantConnexionDico);
        }
        if (other.cheminCenter_ != null) {
            // A non-empty source string always wins. An empty one is taken only when this side is
            // absent, so "" can mark the field present but cannot erase an existing value.
            if (cheminCenter_ == null || other.CheminCenter != "") {
                CheminCenter = other.CheminCenter;
            }
        }
        if (other.launcherId_ != null) {
            if (launcherId_ == null || other.LauncherId != "") {
                LauncherId = other.LauncherId;
            }
        }
        if (other.schedulesId_ != null) {
            if (schedulesId_ == null || other.SchedulesId != "") {
                SchedulesId = other.SchedulesId;
            }
        }
        if (other.schedulesName_ != null) {
            if (schedulesName_ == null || other.SchedulesName != "") {
                SchedulesName = other.SchedulesName;
            }
        }
        // The Timestamp merges like any sub-message, so only parts that are non-zero in other
        // overwrite this side.
        if (other._schedulesStartDateTime != null)
        {
            if (_schedulesStartDateTime == null)
            {
                SchedulesStartDateTime = new Timestamp();
            }
            SchedulesStartDateTime.MergeFrom(other.SchedulesStartDateTime);
        }
        if (other.cheminLogErreurSecondaire_ != null) {
            if (cheminLogErreurSecondaire_ == null || other.CheminLogErreurSecondaire != "") {
                CheminLogErreurSecondaire = other.CheminLogErreurSecondaire;
            }
        }
        if (other.IsAvecBOM != false)
        {
            IsAvecBOM = other.IsAvecBOM;
        }
        if (other._jeton != null)
        {
            if (_jeton == null)
            {
                Jeton = new JetonProto();
            }
            Jeton.MergeFrom(other.Jeton);
        }
        if (other.auditGuid_ != null) {
            if (auditGuid_ == null || other.AuditGuid != "") {
                AuditGuid = other.AuditGuid;
            }
        }
        // Unknown fields from both messages are combined into this message's set.
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    public void MergeFrom(CodedInputStream input)
    {
        // ReadRawMessage calls InternalMergeFrom below, so fields already set here stay unless the
        // input supplies them.
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // Loops until ReadTag returns 0, which marks the end of this message's data.
        while ((tag = input.ReadTag()) != 0) {
            if ((tag & 7) == 4) {
                // Abort on any end group tag.
                return;
            }
            switch (tag) {
                default:
                    // Any unmatched tag is stored here rather than rejected. This includes a known
                    // field number sent with an unexpected wire type, such as field 1 as tag 10.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 8: {
                    // When a scalar tag appears more than once, each occurrence overwrites, so the
                    // last one in the stream wins.
                    IdExpedition = input.ReadInt32();
                    break;
                }
                case 16: {
                    Parallelisation = (EnumParallelisationProto) input.ReadEnum();
                    break;
                }
                // A repeated message tag merges into the instance already present, following the
                // same rule as MergeFrom(other).
                case 26: {
                    if (_gpConfiguration == null)
                    {
                        GpConfiguration = new GroupePersistantBinaireProto();
                    }
                    input.ReadMessage(GpConfiguration);
                    break;
                }
                case 34: {
                    if (_gpInfoCompte == null)
                    {
                        GpInfoCompte = new GroupePersistantBinaireProto();
                    }
                    input.ReadMessage(GpInfoCompte);
                    break;
                }
                case 42: {
                    if (_serveurSmtpDico == null)
                    {
                        ServeurSmtpDico = new GroupePersistantBinaireProto();
                    }
                    input.ReadMessage(ServeurSmtpDico);
                    break;
                }
                case 50: {
                    if (_identifiantConnexionDico == null)
                    {
                        IdentifiantConnexionDico = new GroupePersistantBinaireProto();
                    }
                    input.ReadMessage(IdentifiantConnexionDico);
                    break;
                }
                case 58: {
                    string value = _single_cheminCenter_codec.Read(ref input);
                    // Same rule as MergeFrom: an empty decoded string replaces only an absent
                    // value.
                    if (cheminCenter_ == null || value != "")
                    {
                        CheminCenter = value;
                    }
                    break;
                }
                case 66: {
                    string value = _single_launcherId_codec.Read(ref input);
                    if (launcherId_ == null || value != "")
                    {
                        LauncherId = value;
                    }
                    break;
                }
                case 74: {
                    string value = _single_schedulesId_codec.Read(ref input);
                    if (schedulesId_ == null || value != "")
                    {
                        SchedulesId = value;
                    }
                    break;
                }
                case 82: {
                    string value = _single_schedulesName_codec.Read(ref input);
                    if (schedulesName_ == null || value != "")
                    {
                        SchedulesName = value;
                    }
                    break;
                }
                case 90: {
                    if (_schedulesStartDateTime == null)
                    {
                        SchedulesStartDateTime = new Timestamp();
                    }
                    input.ReadMessage(SchedulesStartDateTime);
                    break;
                }
                case 98: {
                    string value = _single_cheminLogErreurSecondaire_codec.Read(ref input);
                    if (cheminLogErreurSecondaire_ == null || value != "")
                    {
                        CheminLogErreurSecondaire = value;
                    }
                    break;
                }
                case 104: {
                    // ReadBool treats any non-zero varint as true.
                    IsAvecBOM = input.ReadBool();
                    break;
                }
                case 114: {
                    if (_jeton == null)
                    {
                        Jeton = new JetonProto();
                    }
                    input.ReadMessage(Jeton);
                    break;
                }
                case 122: {
                    string value = _single_auditGuid_codec.Read(ref input);
                    if (auditGuid_ == null || value != "")
                    {
                        AuditGuid = value;
                    }
                    break;
                }
            }
        }
    }
}
