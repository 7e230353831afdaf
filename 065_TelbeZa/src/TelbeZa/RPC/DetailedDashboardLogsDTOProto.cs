using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace TelbeZa.RPC;

#region RPC
#region DataContract
[DebuggerDisplay("{ToString(),nq}")]
public sealed class DetailedDashboardLogsDTOProto : IMessage<DetailedDashboardLogsDTOProto>, IBufferMessage
{
    private static readonly MessageParser<DetailedDashboardLogsDTOProto> _parser = new MessageParser<DetailedDashboardLogsDTOProto>(() => new DetailedDashboardLogsDTOProto());

    private UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<DetailedDashboardLogsDTOProto> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor
    {
        get { return PersistanceMySystemReflection.Descriptor.MessageTypes[137]; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor
    {
        get { return Descriptor; }
    }

    #region Constructors
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public DetailedDashboardLogsDTOProto()
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public DetailedDashboardLogsDTOProto(DetailedDashboardLogsDTOProto other) : this()
    {
        datetimeLog_ = other.datetimeLog_ != null ? other.datetimeLog_.Clone() : null;
        Login = other.Login;
        FirstName = other.FirstName;
        LastName = other.LastName;
        DashboardId = other.DashboardId;
        DashboardName = other.DashboardName;
        TabName = other.TabName;
        ExecutionGuid = other.ExecutionGuid;
        isEmbedded_ = other.isEmbedded_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }
    #endregion

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public DetailedDashboardLogsDTOProto Clone()
    {
        return new DetailedDashboardLogsDTOProto(this);
    }

    #region Fields
    public const int DatetimeLogFieldNumber = 1;
    private Timestamp datetimeLog_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public Timestamp DatetimeLog
    {
        get { return datetimeLog_; }
        set { datetimeLog_ = value; }
    }

    public const int LoginFieldNumber = 2;
    private static readonly FieldCodec<string> _single_login_codec = FieldCodec.ForClassWrapper<string>(18);
    private string login_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Login
    {
        get { return login_; }
        set { login_ = value; }
    }

    public const int FirstNameFieldNumber = 3;
    private static readonly FieldCodec<string> _single_firstName_codec = FieldCodec.ForClassWrapper<string>(26);
    private string firstName_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string FirstName
    {
        get { return firstName_; }
        set { firstName_ = value; }
    }

    public const int LastNameFieldNumber = 4;
    private static readonly FieldCodec<string> _single_lastName_codec = FieldCodec.ForClassWrapper<string>(34);
    private string lastName_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string LastName
    {
        get { return lastName_; }
        set { lastName_ = value; }
    }

    public const int DashboardIdFieldNumber = 5;
    private static readonly FieldCodec<string> _single_dashboardId_codec = FieldCodec.ForClassWrapper<string>(42);
    private string dashboardId_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string DashboardId
    {
        get { return dashboardId_; }
        set { dashboardId_ = value; }
    }

    public const int DashboardNameFieldNumber = 6;
    private static readonly FieldCodec<string> _single_dashboardName_codec = FieldCodec.ForClassWrapper<string>(50);
    private string dashboardName_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string DashboardName
    {
        get { return dashboardName_; }
        set { dashboardName_ = value; }
    }

    public const int TabNameFieldNumber = 7;
    private static readonly FieldCodec<string> _single_tabName_codec = FieldCodec.ForClassWrapper<string>(58);
    private string tabName_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string TabName
    {
        get { return tabName_; }
        set { tabName_ = value; }
    }

    public const int ExecutionGuidFieldNumber = 8;
    private static readonly FieldCodec<string> _single_executionGuid_codec = FieldCodec.ForClassWrapper<string>(66);
    private string executionGuid_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string ExecutionGuid
    {
        get { return executionGuid_; }
        set { executionGuid_ = value; }
    }

    public const int IsEmbeddedFieldNumber = 9;
    private bool isEmbedded_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool IsEmbedded
    {
        get { return isEmbedded_; }
        set { isEmbedded_ = value; }
    }
    #endregion

    #region Equality
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as DetailedDashboardLogsDTOProto);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(DetailedDashboardLogsDTOProto other)
    {
        if (ReferenceEquals(other, null))
            return false;
        if (ReferenceEquals(other, this))
            return true;
        if (!object.Equals(DatetimeLog, other.DatetimeLog)) return false;
        if (Login != other.Login) return false;
        if (FirstName != other.FirstName) return false;
        if (LastName != other.LastName) return false;
        if (DashboardId != other.DashboardId) return false;
        if (DashboardName != other.DashboardName) return false;
        if (TabName != other.TabName) return false;
        if (ExecutionGuid != other.ExecutionGuid) return false;
        if (IsEmbedded != other.IsEmbedded) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (datetimeLog_ != null) hash ^= DatetimeLog.GetHashCode();
        if (login_ != null) hash ^= Login.GetHashCode();
        if (firstName_ != null) hash ^= FirstName.GetHashCode();
        if (lastName_ != null) hash ^= LastName.GetHashCode();
        if (dashboardId_ != null) hash ^= DashboardId.GetHashCode();
        if (dashboardName_ != null) hash ^= DashboardName.GetHashCode();
        if (tabName_ != null) hash ^= TabName.GetHashCode();
        if (executionGuid_ != null) hash ^= ExecutionGuid.GetHashCode();
        if (IsEmbedded) hash ^= IsEmbedded.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }
    #endregion

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    #region Serialization
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (datetimeLog_ != null)
        {
            output.WriteRawTag(10);
            output.WriteMessage(DatetimeLog);
        }
        if (login_ != null)
            _single_login_codec.WriteTagAndValue(ref output, Login);
        if (firstName_ != null)
            _single_firstName_codec.WriteTagAndValue(ref output, FirstName);
        if (lastName_ != null)
            _single_lastName_codec.WriteTagAndValue(ref output, LastName);
        if (dashboardId_ != null)
            _single_dashboardId_codec.WriteTagAndValue(ref output, DashboardId);
        if (dashboardName_ != null)
            _single_dashboardName_codec.WriteTagAndValue(ref output, DashboardName);
        if (tabName_ != null)
            _single_tabName_codec.WriteTagAndValue(ref output, TabName);
        if (executionGuid_ != null)
            _single_executionGuid_codec.WriteTagAndValue(ref output, ExecutionGuid);
        if (IsEmbedded)
        {
            output.WriteRawTag(72);
            output.WriteBool(IsEmbedded);
        }
        if (_unknownFields != null)
            _unknownFields.WriteTo(ref output);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (datetimeLog_ != null)
            size += 1 + CodedOutputStream.ComputeMessageSize(DatetimeLog);
        if (login_ != null)
            size += _single_login_codec.CalculateSizeWithTag(Login);
        if (firstName_ != null)
            size += _single_firstName_codec.CalculateSizeWithTag(FirstName);
        if (lastName_ != null)
            size += _single_lastName_codec.CalculateSizeWithTag(LastName);
        if (dashboardId_ != null)
            size += _single_dashboardId_codec.CalculateSizeWithTag(DashboardId);
        if (dashboardName_ != null)
            size += _single_dashboardName_codec.CalculateSizeWithTag(DashboardName);
        if (tabName_ != null)
            size += _single_tabName_codec.CalculateSizeWithTag(TabName);
        if (executionGuid_ != null)
            size += _single_executionGuid_codec.CalculateSizeWithTag(ExecutionGuid);
        if (IsEmbedded)
            size += 1 + 1;
        if (_unknownFields != null)
            size += _unknownFields.CalculateSize();
        return size;
    }
    #endregion

    #region Merge
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(DetailedDashboardLogsDTOProto other)
    {
        if (other == null)
            return;

        if (other.datetimeLog_ != null)
        {
            if (datetimeLog_ == null)
                DatetimeLog = new Timestamp();
            DatetimeLog.MergeFrom(other.DatetimeLog);
        }
        if (other.login_ != null)
        {
            if (login_ == null || other.Login != "")
                Login = other.Login;
        }
        if (other.firstName_ != null)
        {
            if (firstName_ == null || other.FirstName != "")
                FirstName = other.FirstName;
        }
        if (other.lastName_ != null)
        {
            if (lastName_ == null || other.LastName != "")
                LastName = other.LastName;
        }
        if (other.dashboardId_ != null)
        {
            if (dashboardId_ == null || other.DashboardId != "")
                DashboardId = other.DashboardId;
        }
        if (other.dashboardName_ != null)
        {
            if (dashboardName_ == null || other.DashboardName != "")
                DashboardName = other.DashboardName;
        }
        if (other.tabName_ != null)
        {
            if (tabName_ == null || other.TabName != "")
                TabName = other.TabName;
        }
        if (other.executionGuid_ != null)
        {
            if (executionGuid_ == null || other.ExecutionGuid != "")
                ExecutionGuid = other.ExecutionGuid;
        }
        if (other.IsEmbedded)
            IsEmbedded = other.IsEmbedded;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
                return;

            switch (tag)
            {
                case 10:
                    {
                        if (datetimeLog_ == null)
                            DatetimeLog = new Timestamp();
                        input.ReadMessage(DatetimeLog);
                        break;
                    }
                case 18:
                    {
                        string value = _single_login_codec.Read(ref input);
                        if (login_ == null || value != "")
                            Login = value;
                        break;
                    }
                case 26:
                    {
                        string value = _single_firstName_codec.Read(ref input);
                        if (firstName_ == null || value != "")
                            FirstName = value;
                        break;
                    }
                case 34:
                    {
                        string value = _single_lastName_codec.Read(ref input);
                        if (lastName_ == null || value != "")
                            LastName = value;
                        break;
                    }
                case 42:
                    {
                        string value = _single_dashboardId_codec.Read(ref input);
                        if (dashboardId_ == null || value != "")
                            DashboardId = value;
                        break;
                    }
                case 50:
                    {
                        string value = _single_dashboardName_codec.Read(ref input);
                        if (dashboardName_ == null || value != "")
                            DashboardName = value;
                        break;
                    }
                case 58:
                    {
                        string value = _single_tabName_codec.Read(ref input);
                        if (tabName_ == null || value != "")
                            TabName = value;
                        break;
                    }
                case 66:
                    {
                        string value = _single_executionGuid_codec.Read(ref input);
                        if (executionGuid_ == null || value != "")
                            ExecutionGuid = value;
                        break;
                    }
                case 72:
                    {
                        IsEmbedded = input.ReadBool();
                        break;
                    }
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
    #endregion
}
#endregion
#endregion
