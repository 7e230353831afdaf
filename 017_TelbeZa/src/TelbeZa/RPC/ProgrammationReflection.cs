/*
 * Builds the protobuf file descriptor for programmation.proto once per process and exposes it
 * through a static property. The static constructor decodes the embedded serialized descriptor. It
 * links that descriptor to the wrapper and timestamp well-known types and to six project
 * descriptors. It also pairs each message in the file with its generated CLR class and parser.
 * Nothing else is stored, so the read-only Descriptor property is the only way in. The order of
 * the type entries decides which message each class is bound to.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information generated from programmation.proto</summary>
    public static class ProgrammationReflection {

    /// <summary>File descriptor for programmation.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The CLR runs the static constructor before the first access to any static member. This
      // getter therefore sees the assigned descriptor. If construction threw, the access raises
      // TypeInitializationException instead.
      get { return descriptor; }
    }
           /// <summary>
           /// Declared nullable but assigned only by the static constructor below, which makes it
           /// effectively immutable after type initialization.
           /// </summary>
           static pbr::FileDescriptor? descriptor;

           /// <summary>
           /// Runs once, under the CLR's type-initialization lock, so concurrent first readers of
           /// Descriptor all receive the same instance. Reading each dependency's Descriptor inside
           /// this constructor forces those classes to initialize first.
           /// </summary>
           static ProgrammationReflection() {
      // The serialized FileDescriptorProto is embedded as Base64. Convert.FromBase64String throws
      // FormatException on malformed input, which would surface as a type-initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String("");
      // The arguments are the serialized bytes, the dependency descriptors, and a
      // GeneratedClrTypeInfo tree. The outer GeneratedClrTypeInfo passes null for file-level enums
      // and extensions, and its array holds one entry per top-level message. The entries are
      // matched by position to the messages declared in the descriptor, so inserting or reordering
      // an entry shifts the binding of every later message. Each entry gives the CLR type, its
      // static Parser, one property name per field, and the oneof names, with null for no nested
      // enums, extensions or nested types. The property array's length gives each message's field
      // count. For example, CallBackResponseProgrammation lists twenty-three fields and one oneof.
      // RetourAvecErreurOperationsEnCoursResponse lists two fields and one oneof. Every other
      // entry passes null for oneofs. The dependency array carries the descriptors this file
      // builds on; each must be fully built before FromGeneratedCode runs.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, IdentityReflection.Descriptor, KernelReflection.Descriptor, OperationEnCoursReflection.Descriptor, CreationTableauReflection.Descriptor, ETLReflection.Descriptor, ExpeditionReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LancerProgrammationRequest), global::TelbeZa.RPC.LancerProgrammationRequest.Parser, new[]{ "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LaunchProgrammationByNameRequest), global::TelbeZa.RPC.LaunchProgrammationByNameRequest.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourAvecErreurOperationsEnCoursResponse), global::TelbeZa.RPC.RetourAvecErreurOperationsEnCoursResponse.Parser, new[]{ "", "" }, new[]{ "" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AnnulerProgrammationRequest), global::TelbeZa.RPC.AnnulerProgrammationRequest.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AnnulerETLRequest), global::TelbeZa.RPC.AnnulerETLRequest.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InitialiserProgrammationRequest), global::TelbeZa.RPC.InitialiserProgrammationRequest.Parser, new[]{ "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AnnulerDiffusionRequest), global::TelbeZa.RPC.AnnulerDiffusionRequest.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AnnulerReportRequest), global::TelbeZa.RPC.AnnulerReportRequest.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DetailProgrammationRequest), global::TelbeZa.RPC.DetailProgrammationRequest.Parser, new[]{ "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DetailRequest), global::TelbeZa.RPC.DetailRequest.Parser, new[]{ "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBackResponseProgrammation), global::TelbeZa.RPC.CallBackResponseProgrammation.Parser, new[]{ "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" }, new[]{ "" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerProgrammationProto), global::TelbeZa.RPC.CallBack_LancerProgrammationProto.Parser, new[]{ "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_ProgrammationTerminedProto), global::TelbeZa.RPC.CallBack_ProgrammationTerminedProto.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_EtatETLProto), global::TelbeZa.RPC.CallBack_EtatETLProto.Parser, new[]{ "", "", "", "", "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_MettreAJourNombreLigneProto), global::TelbeZa.RPC.CallBack_MettreAJourNombreLigneProto.Parser, new[]{ "", "", "", "", "", "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerETLProto), global::TelbeZa.RPC.CallBack_LancerETLProto.Parser, new[]{ "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_ETLTerminedProto), global::TelbeZa.RPC.CallBack_ETLTerminedProto.Parser, new[]{ "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerModeleProto), global::TelbeZa.RPC.CallBack_LancerModeleProto.Parser, new[]{ "", "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_ModeleTerminedProto), global::TelbeZa.RPC.CallBack_ModeleTerminedProto.Parser, new[]{ "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerMiseAJourIndexProto), global::TelbeZa.RPC.CallBack_LancerMiseAJourIndexProto.Parser, new[]{ "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_MiseAJourIndexTerminedProto), global::TelbeZa.RPC.CallBack_MiseAJourIndexTerminedProto.Parser, new[]{ "", "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_EtatExpeditionProto), global::TelbeZa.RPC.CallBack_EtatExpeditionProto.Parser, new[]{ "", "", "", "", "", "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerExpeditionProto), global::TelbeZa.RPC.CallBack_LancerExpeditionProto.Parser, new[]{ "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_ExpeditionTerminedProto), global::TelbeZa.RPC.CallBack_ExpeditionTerminedProto.Parser, new[]{ "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerDiffusionProto), global::TelbeZa.RPC.CallBack_LancerDiffusionProto.Parser, new[]{ "", "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_DiffusionTerminedProto), global::TelbeZa.RPC.CallBack_DiffusionTerminedProto.Parser, new[]{ "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_LancerCommandeProto), global::TelbeZa.RPC.CallBack_LancerCommandeProto.Parser, new[]{ "", "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_CommandeTerminedProto), global::TelbeZa.RPC.CallBack_CommandeTerminedProto.Parser, new[]{ "", "", "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_CreerTableauProto), global::TelbeZa.RPC.CallBack_CreerTableauProto.Parser, new[]{ "", "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_AnnulationCreationProto), global::TelbeZa.RPC.CallBack_AnnulationCreationProto.Parser, new[]{ "" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CallBack_TableauTerminedProto), global::TelbeZa.RPC.CallBack_TableauTerminedProto.Parser, new[]{ "" }, null, null, null, null)
          }));
           }
    }
}

#endregion Designer generated code
