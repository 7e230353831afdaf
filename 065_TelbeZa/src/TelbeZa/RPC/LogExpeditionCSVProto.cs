using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using MyPersistance.FW.grpc;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Google.Protobuf;

namespace TelbeZa.RPC
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class LogExpeditionCSVProto : IMessage<LogExpeditionCSVProto>, IMessage, IEquatable<LogExpeditionCSVProto>, IDeepCloneable<LogExpeditionCSVProto>, IBufferMessage
    {
        private static readonly MessageParser<LogExpeditionCSVProto> _parser = new MessageParser<LogExpeditionCSVProto>(() => new LogExpeditionCSVProto());

        private UnknownFieldSet _unknownFields;

        public const int NomProjetFieldNumber = 1;
        private static readonly FieldCodec<string> _single_nomProjet_codec = FieldCodec.ForClassWrapper<string>(10);
        private string nomProjet_;

        public const int DiffusionFieldNumber = 2;
        private static readonly FieldCodec<string> _single_diffusion_codec = FieldCodec.ForClassWrapper<string>(18);
        private string diffusion_;

        public const int TypeDiffusionFieldNumber = 3;
        private static readonly FieldCodec<string> _single_typeDiffusion_codec = FieldCodec.ForClassWrapper<string>(26);
        private string typeDiffusion_;

        public const int DebutExpeditionFieldNumber = 4;
        private Timestamp debutExpedition_;

        public const int FinExpeditionFieldNumber = 5;
        private Timestamp finExpedition_;

        public const int IsErreurFieldNumber = 6;
        private bool isErreur_;

        public const int IsProblemeFieldNumber = 7;
        private bool isProbleme_;

        public const int ExpeditionStartDateTimeFieldNumber = 8;
        private Timestamp expeditionStartDateTime_;

        public const int NomProduitFieldNumber = 9;
        private static readonly FieldCodec<string> _single_nomProduit_codec = FieldCodec.ForClassWrapper<string>(74);
        private string nomProduit_;

        public const int LauncherIdFieldNumber = 10;
        private static readonly FieldCodec<string> _single_launcherId_codec = FieldCodec.ForClassWrapper<string>(82);
        private string launcherId_;

        public const int LauncherNameFieldNumber = 11;
        private static readonly FieldCodec<string> _single_launcherName_codec = FieldCodec.ForClassWrapper<string>(90);
        private string launcherName_;

        public const int ProgramIdFieldNumber = 12;
        private static readonly FieldCodec<string> _single_programId_codec = FieldCodec.ForClassWrapper<string>(98);
        private string programId_;

        public const int ProgramNameFieldNumber = 13;
        private static readonly FieldCodec<string> _single_programName_codec = FieldCodec.ForClassWrapper<string>(106);
        private string programName_;

        public const int SchedulesIdFieldNumber = 14;
        private static readonly FieldCodec<string> _single_schedulesId_codec = FieldCodec.ForClassWrapper<string>(114);
        private string schedulesId_;

        public const int SchedulesNameFieldNumber = 15;
        private static readonly FieldCodec<string> _single_schedulesName_codec = FieldCodec.ForClassWrapper<string>(122);
        private string schedulesName_;

        public const int SchedulesStartDateTimeFieldNumber = 16;
        private Timestamp schedulesStartDateTime_;

        public const int VersionClientFieldNumber = 17;
        private static readonly FieldCodec<string> _single_versionClient_codec = FieldCodec.ForClassWrapper<string>(138);
        private string versionClient_;

        public const int DestinatairesFieldNumber = 18;
        private static readonly FieldCodec<string> _single_destinataires_codec = FieldCodec.ForClassWrapper<string>(146);
        private string destinataires_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<LogExpeditionCSVProto> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return PersistanceMySystemReflection.Descriptor.MessageTypes[50]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public LogExpeditionCSVProto()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public LogExpeditionCSVProto(LogExpeditionCSVProto other) : this()
        {
            NomProjet = other.NomProjet;
            Diffusion = other.Diffusion;
            TypeDiffusion = other.TypeDiffusion;
            debutExpedition_ = other.debutExpedition_ != null ? other.debutExpedition_.Clone() : null;
            finExpedition_ = other.finExpedition_ != null ? other.finExpedition_.Clone() : null;
            isErreur_ = other.isErreur_;
            isProbleme_ = other.isProbleme_;
            expeditionStartDateTime_ = other.expeditionStartDateTime_ != null ? other.expeditionStartDateTime_.Clone() : null;
            NomProduit = other.NomProduit;
            LauncherId = other.LauncherId;
            LauncherName = other.LauncherName;
            ProgramId = other.ProgramId;
            ProgramName = other.ProgramName;
            SchedulesId = other.SchedulesId;
            SchedulesName = other.SchedulesName;
            schedulesStartDateTime_ = other.schedulesStartDateTime_ != null ? other.schedulesStartDateTime_.Clone() : null;
            VersionClient = other.VersionClient;
            Destinataires = other.Destinataires;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public LogExpeditionCSVProto Clone()
        {
            return new LogExpeditionCSVProto(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string NomProjet
        {
            get { return nomProjet_; }
            set { nomProjet_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Diffusion
        {
            get { return diffusion_; }
            set { diffusion_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string TypeDiffusion
        {
            get { return typeDiffusion_; }
            set { typeDiffusion_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp DebutExpedition
        {
            get { return debutExpedition_; }
            set { debutExpedition_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp FinExpedition
        {
            get { return finExpedition_; }
            set { finExpedition_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsErreur
        {
            get { return isErreur_; }
            set { isErreur_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsProbleme
        {
            get { return isProbleme_; }
            set { isProbleme_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp ExpeditionStartDateTime
        {
            get { return expeditionStartDateTime_; }
            set { expeditionStartDateTime_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string NomProduit
        {
            get { return nomProduit_; }
            set { nomProduit_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LauncherId
        {
            get { return launcherId_; }
            set { launcherId_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LauncherName
        {
            get { return launcherName_; }
            set { launcherName_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProgramId
        {
            get { return programId_; }
            set { programId_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ProgramName
        {
            get { return programName_; }
            set { programName_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SchedulesId
        {
            get { return schedulesId_; }
            set { schedulesId_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SchedulesName
        {
            get { return schedulesName_; }
            set { schedulesName_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp SchedulesStartDateTime
        {
            get { return schedulesStartDateTime_; }
            set { schedulesStartDateTime_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string VersionClient
        {
            get { return versionClient_; }
            set { versionClient_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Destinataires
        {
            get { return destinataires_; }
            set { destinataires_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as LogExpeditionCSVProto);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(LogExpeditionCSVProto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (NomProjet != other.NomProjet) return false;
            if (Diffusion != other.Diffusion) return false;
            if (TypeDiffusion != other.TypeDiffusion) return false;
            if (!object.Equals(DebutExpedition, other.DebutExpedition)) return false;
            if (!object.Equals(FinExpedition, other.FinExpedition)) return false;
            if (IsErreur != other.IsErreur) return false;
            if (IsProbleme != other.IsProbleme) return false;
            if (!object.Equals(ExpeditionStartDateTime, other.ExpeditionStartDateTime)) return false;
            if (NomProduit != other.NomProduit) return false;
            if (LauncherId != other.LauncherId) return false;
            if (LauncherName != other.LauncherName) return false;
            if (ProgramId != other.ProgramId) return false;
            if (ProgramName != other.ProgramName) return false;
            if (SchedulesId != other.SchedulesId) return false;
            if (SchedulesName != other.SchedulesName) return false;
            if (!object.Equals(SchedulesStartDateTime, other.SchedulesStartDateTime)) return false;
            if (VersionClient != other.VersionClient) return false;
            if (Destinataires != other.Destinataires) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (nomProjet_ != null) hash ^= NomProjet.GetHashCode();
            if (diffusion_ != null) hash ^= Diffusion.GetHashCode();
            if (typeDiffusion_ != null) hash ^= TypeDiffusion.GetHashCode();
            if (debutExpedition_ != null) hash ^= DebutExpedition.GetHashCode();
            if (finExpedition_ != null) hash ^= FinExpedition.GetHashCode();
            if (IsErreur != false) hash ^= IsErreur.GetHashCode();
            if (IsProbleme != false) hash ^= IsProbleme.GetHashCode();
            if (expeditionStartDateTime_ != null) hash ^= ExpeditionStartDateTime.GetHashCode();
            if (nomProduit_ != null) hash ^= NomProduit.GetHashCode();
            if (launcherId_ != null) hash ^= LauncherId.GetHashCode();
            if (launcherName_ != null) hash ^= LauncherName.GetHashCode();
            if (programId_ != null) hash ^= ProgramId.GetHashCode();
            if (programName_ != null) hash ^= ProgramName.GetHashCode();
            if (schedulesId_ != null) hash ^= SchedulesId.GetHashCode();
            if (schedulesName_ != null) hash ^= SchedulesName.GetHashCode();
            if (schedulesStartDateTime_ != null) hash ^= SchedulesStartDateTime.GetHashCode();
            if (versionClient_ != null) hash ^= VersionClient.GetHashCode();
            if (destinataires_ != null) hash ^= Destinataires.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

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
            if (nomProjet_ != null)
            {
                _single_nomProjet_codec.WriteTagAndValue(ref output, NomProjet);
            }
            if (diffusion_ != null)
            {
                _single_diffusion_codec.WriteTagAndValue(ref output, Diffusion);
            }
            if (typeDiffusion_ != null)
            {
                _single_typeDiffusion_codec.WriteTagAndValue(ref output, TypeDiffusion);
            }
            if (debutExpedition_ != null)
            {
                output.WriteRawTag(34);
                output.WriteMessage(DebutExpedition);
            }
            if (finExpedition_ != null)
            {
                output.WriteRawTag(42);
                output.WriteMessage(FinExpedition);
            }
            if (IsErreur != false)
            {
                output.WriteRawTag(48);
                output.WriteBool(IsErreur);
            }
            if (IsProbleme != false)
            {
                output.WriteRawTag(56);
                output.WriteBool(IsProbleme);
            }
            if (expeditionStartDateTime_ != null)
            {
                output.WriteRawTag(66);
                output.WriteMessage(ExpeditionStartDateTime);
            }
            if (nomProduit_ != null)
            {
                _single_nomProduit_codec.WriteTagAndValue(ref output, NomProduit);
            }
            if (launcherId_ != null)
            {
                _single_launcherId_codec.WriteTagAndValue(ref output, LauncherId);
            }
            if (launcherName_ != null)
            {
                _single_launcherName_codec.WriteTagAndValue(ref output, LauncherName);
            }
            if (programId_ != null)
            {
                _single_programId_codec.WriteTagAndValue(ref output, ProgramId);
            }
            if (programName_ != null)
            {
                _single_programName_codec.WriteTagAndValue(ref output, ProgramName);
            }
            if (schedulesId_ != null)
            {
                _single_schedulesId_codec.WriteTagAndValue(ref output, SchedulesId);
            }
            if (schedulesName_ != null)
            {
                _single_schedulesName_codec.WriteTagAndValue(ref output, SchedulesName);
            }
            if (schedulesStartDateTime_ != null)
            {
                output.WriteRawTag(130, 1);
                output.WriteMessage(SchedulesStartDateTime);
            }
            if (versionClient_ != null)
            {
                _single_versionClient_codec.WriteTagAndValue(ref output, VersionClient);
            }
            if (destinataires_ != null)
            {
                _single_destinataires_codec.WriteTagAndValue(ref output, Destinataires);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (nomProjet_ != null)
            {
                size += _single_nomProjet_codec.CalculateSizeWithTag(NomProjet);
            }
            if (diffusion_ != null)
            {
                size += _single_diffusion_codec.CalculateSizeWithTag(Diffusion);
            }
            if (typeDiffusion_ != null)
            {
                size += _single_typeDiffusion_codec.CalculateSizeWithTag(TypeDiffusion);
            }
            if (debutExpedition_ != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(DebutExpedition);
            }
            if (finExpedition_ != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(FinExpedition);
            }
            if (IsErreur != false)
            {
                size += 1 + 1;
            }
            if (IsProbleme != false)
            {
                size += 1 + 1;
            }
            if (expeditionStartDateTime_ != null)
            {
                size += 1 + CodedOutputStream.ComputeMessageSize(ExpeditionStartDateTime);
            }
            if (nomProduit_ != null)
            {
                size += _single_nomProduit_codec.CalculateSizeWithTag(NomProduit);
            }
            if (launcherId_ != null)
            {
                size += _single_launcherId_codec.CalculateSizeWithTag(LauncherId);
            }
            if (launcherName_ != null)
            {
                size += _single_launcherName_codec.CalculateSizeWithTag(LauncherName);
            }
            if (programId_ != null)
            {
                size += _single_programId_codec.CalculateSizeWithTag(ProgramId);
            }
            if (programName_ != null)
            {
                size += _single_programName_codec.CalculateSizeWithTag(ProgramName);
            }
            if (schedulesId_ != null)
            {
                size += _single_schedulesId_codec.CalculateSizeWithTag(SchedulesId);
            }
            if (schedulesName_ != null)
            {
                size += _single_schedulesName_codec.CalculateSizeWithTag(SchedulesName);
            }
            if (schedulesStartDateTime_ != null)
            {
                size += 2 + CodedOutputStream.ComputeMessageSize(SchedulesStartDateTime);
            }
            if (versionClient_ != null)
            {
                size += _single_versionClient_codec.CalculateSizeWithTag(VersionClient);
            }
            if (destinataires_ != null)
            {
                size += _single_destinataires_codec.CalculateSizeWithTag(Destinataires);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(LogExpeditionCSVProto other)
        {
            if (other == null)
            {
                return;
            }
            if (other.nomProjet_ != null)
            {
                if (nomProjet_ == null || other.NomProjet != "")
                {
                    NomProjet = other.NomProjet;
                }
            }
            if (other.diffusion_ != null)
            {
                if (diffusion_ == null || other.Diffusion != "")
                {
                    Diffusion = other.Diffusion;
                }
            }
            if (other.typeDiffusion_ != null)
            {
                if (typeDiffusion_ == null || other.TypeDiffusion != "")
                {
                    TypeDiffusion = other.TypeDiffusion;
                }
            }
            if (other.debutExpedition_ != null)
            {
                if (debutExpedition_ == null)
                {
                    DebutExpedition = new Timestamp();
                }
                DebutExpedition.MergeFrom(other.DebutExpedition);
            }
            if (other.finExpedition_ != null)
            {
                if (finExpedition_ == null)
                {
                    FinExpedition = new Timestamp();
                }
                FinExpedition.MergeFrom(other.FinExpedition);
            }
            if (other.IsErreur != false)
            {
                IsErreur = other.IsErreur;
            }
            if (other.IsProbleme != false)
            {
                IsProbleme = other.IsProbleme;
            }
            if (other.expeditionStartDateTime_ != null)
            {
                if (expeditionStartDateTime_ == null)
                {
                    ExpeditionStartDateTime = new Timestamp();
                }
                ExpeditionStartDateTime.MergeFrom(other.ExpeditionStartDateTime);
            }
            if (other.nomProduit_ != null)
            {
                if (nomProduit_ == null || other.NomProduit != "")
                {
                    NomProduit = other.NomProduit;
                }
            }
            if (other.launcherId_ != null)
            {
                if (launcherId_ == null || other.LauncherId != "")
                {
                    LauncherId = other.LauncherId;
                }
            }
            if (other.launcherName_ != null)
            {
                if (launcherName_ == null || other.LauncherName != "")
                {
                    LauncherName = other.LauncherName;
                }
            }
            if (other.programId_ != null)
            {
                if (programId_ == null || other.ProgramId != "")
                {
                    ProgramId = other.ProgramId;
                }
            }
            if (other.programName_ != null)
            {
                if (programName_ == null || other.ProgramName != "")
                {
                    ProgramName = other.ProgramName;
                }
            }
            if (other.schedulesId_ != null)
            {
                if (schedulesId_ == null || other.SchedulesId != "")
                {
                    SchedulesId = other.SchedulesId;
                }
            }
            if (other.schedulesName_ != null)
            {
                if (schedulesName_ == null || other.SchedulesName != "")
                {
                    SchedulesName = other.SchedulesName;
                }
            }
            if (other.schedulesStartDateTime_ != null)
            {
                if (schedulesStartDateTime_ == null)
                {
                    SchedulesStartDateTime = new Timestamp();
                }
                SchedulesStartDateTime.MergeFrom(other.SchedulesStartDateTime);
            }
            if (other.versionClient_ != null)
            {
                if (versionClient_ == null || other.VersionClient != "")
                {
                    VersionClient = other.VersionClient;
                }
            }
            if (other.destinataires_ != null)
            {
                if (destinataires_ == null || other.Destinataires != "")
                {
                    Destinataires = other.Destinataires;
                }
            }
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
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                        {
                            string value = _single_nomProjet_codec.Read(ref input);
                            if (nomProjet_ == null || value != "")
                            {
                                NomProjet = value;
                            }
                            break;
                        }
                    case 18:
                        {
                            string value = _single_diffusion_codec.Read(ref input);
                            if (diffusion_ == null || value != "")
                            {
                                Diffusion = value;
                            }
                            break;
                        }
                    case 26:
                        {
                            string value = _single_typeDiffusion_codec.Read(ref input);
                            if (typeDiffusion_ == null || value != "")
                            {
                                TypeDiffusion = value;
                            }
                            break;
                        }
                    case 34:
                        {
                            if (debutExpedition_ == null)
                            {
                                DebutExpedition = new Timestamp();
                            }
                            input.ReadMessage(DebutExpedition);
                            break;
                        }
                    case 42:
                        {
                            if (finExpedition_ == null)
                            {
                                FinExpedition = new Timestamp();
                            }
                            input.ReadMessage(FinExpedition);
                            break;
                        }
                    case 48:
                        {
                            IsErreur = input.ReadBool();
                            break;
                        }
                    case 56:
                        {
                            IsProbleme = input.ReadBool();
                            break;
                        }
                    case 66:
                        {
                            if (expeditionStartDateTime_ == null)
                            {
                                ExpeditionStartDateTime = new Timestamp();
                            }
                            input.ReadMessage(ExpeditionStartDateTime);
                            break;
                        }
                    case 74:
                        {
                            string value = _single_nomProduit_codec.Read(ref input);
                            if (nomProduit_ == null || value != "")
                            {
                                NomProduit = value;
                            }
                            break;
                        }
                    case 82:
                        {
                            string value = _single_launcherId_codec.Read(ref input);
                            if (launcherId_ == null || value != "")
                            {
                                LauncherId = value;
                            }
                            break;
                        }
                    case 90:
                        {
                            string value = _single_launcherName_codec.Read(ref input);
                            if (launcherName_ == null || value != "")
                            {
                                LauncherName = value;
                            }
                            break;
                        }
                    case 98:
                        {
                            string value = _single_programId_codec.Read(ref input);
                            if (programId_ == null || value != "")
                            {
                                ProgramId = value;
                            }
                            break;
                        }
                    case 106:
                        {
                            string value = _single_programName_codec.Read(ref input);
                            if (programName_ == null || value != "")
                            {
                                ProgramName = value;
                            }
                            break;
                        }
                    case 114:
                        {
                            string value = _single_schedulesId_codec.Read(ref input);
                            if (schedulesId_ == null || value != "")
                            {
                                SchedulesId = value;
                            }
                            break;
                        }
                    case 122:
                        {
                            string value = _single_schedulesName_codec.Read(ref input);
                            if (schedulesName_ == null || value != "")
                            {
                                SchedulesName = value;
                            }
                            break;
                        }
                    case 130:
                        {
                            if (schedulesStartDateTime_ == null)
                            {
                                SchedulesStartDateTime = new Timestamp();
                            }
                            input.ReadMessage(SchedulesStartDateTime);
                            break;
                        }
                    case 138:
                        {
                            string value = _single_versionClient_codec.Read(ref input);
                            if (versionClient_ == null || value != "")
                            {
                                VersionClient = value;
                            }
                            break;
                        }
                    case 146:
                        {
                            string value = _single_destinataires_codec.Read(ref input);
                            if (destinataires_ == null || value != "")
                            {
                                Destinataires = value;
                            }
                            break;
                        }
                }
            }
        }
    }
}
