/*
 * Builds, once per process, the protobuf file descriptor that describes the RPC message types in
 * the TelbeZa.RPC namespace, and exposes it through a read-only static property. The static
 * constructor decodes an embedded base64 block into the serialized descriptor bytes. It then hands
 * those bytes, the descriptors of the files this one imports, and a table binding each message to
 * its CLR type, parser and property names to Google.Protobuf's reflection layer. Message classes
 * and reflection-based tools (JSON formatting, descriptor lookups) reach their per-type
 * descriptors through this object. No other member here holds state.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information generated from PersistanceLicence.proto</summary>
  public static class PersistanceLicenceReflection {

    #region Descriptor
    /// <summary>File descriptor for PersistanceLicence.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor finishes before this getter's first use, so callers always see the
      // finished descriptor and never a partly built one. If construction threw, every access
      // fails instead with a TypeInitializationException wrapping the original error. Callers can
      // then reach each message's MessageDescriptor through this object without building anything
      // themselves.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, from the value
    /// FromGeneratedCode returns. Nothing else writes it afterwards, so the object is shared
    /// read-only by all threads. It is what the property above returns, and it holds the whole
    /// descriptor tree for this file: messages, fields, oneofs and the links to imported files.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    #endregion

    #region Static constructor

    /// <summary>
    /// The runtime runs this constructor at most once and makes it thread-safe, before the first
    /// access to any static member. The order of work inside matters: first the bytes are decoded,
    /// then the imported descriptors are read, and only then is this file's descriptor built.
    /// Reading each imported Descriptor property also runs that class's own static constructor
    /// first. So cross-file type references in this file can be resolved when the descriptor is
    /// built, because the files it depends on are already complete.
    /// </summary>
    static PersistanceLicenceReflection() {
      // The pieces are joined with string.Concat before decoding, so where one piece ends and the
      // next begins has no meaning. Only the joined text must be valid base64.
      // Convert.FromBase64String throws FormatException on malformed input, and here that surfaces
      // as a TypeInitializationException for this class. The decoded bytes are the serialized
      // descriptor that FromGeneratedCode parses. Any change to a single character changes the
      // message, field and type definitions that every message class in this file relies on.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlQZXJzaXN0YW5jZUxpY2VuY2UucHJvdG8SBk15UmVwb3J0Gh5nb29nbGUv",
            "cHJvdG9idWYvd3JhcHBlcnMucHJvdG8aDEtlcm5lbC5wcm90bxoXVXRpbGlz",
            "YXRldXJMaWNlbmNlLnByb3RvGg5JZGVudGl0eS5wcm90bxoVSWRlbnRpdHlQ",
            "cm92aWRlci5wcm90bxoKU2VyaWFsLnByb3RvIh8KEUFjY291bnRJZFByb3Rv",
            "EgoKAklkGAEgASgJIh8KEUNsaWVudElkUHJvdG8SCgoCSWQYASABKAkiHwoO",
            "Tm9tUHJvamV0UHJvdG8SDQoFdmFsdWUYASABKAkiuwEKGExpY2VuY2VQcm9F",
            "cnJldXJEVE9Qcm90bxIKCgJJZBgBIAEoCRIkChxOb21icmVVdGlsaXNhdGV1",
            "cnNUZXJtaW5vdXLDqXMYAiABKA0SJQodTm9tYnJlU2Vzc2lvbnNUZXJtaW5v",
            "dXLDqWVzGAMgASgNEiIKGk5vbWJyZUFjY8OocyBUZXJtaW5vdXLDqXMYBCAB",
            "KA0SMAooU2Vzc2lvbkFjdHVlbGxlSW1wb3NzaWJsZUNyw6nDqWUYBSABKA0i",
            "zwEKGlR1cGxlVXNlckdyb3VwTGljZW5jZVByb3RvEhEKCUlEVXRpbGlzYXQY",
            "ASABKAkSEQoJSURHcm91cGUYAiABKAkSLgoEVHlwZRgDIAEoDjIgLk15UmVw",
            "b3J0LlR1cGxlVXNlckdyb3VwTGljZW5jZS5UeXBlEhAKCFN1ZmZpeE5vEgQY",
            "gJTr3AMSOAoKRXJyZXVyRVRGQxgFIAEoCzIkLk15UmVwb3J0LkxpY2VuY2VQ",
            "cm9FcnJldXJEVE8iHQoEVHlwZRIHCgNTZWwQABIICgRHcm91cBABIoMBChpJ",
            "bmZvQWNjb3VudEVtYmVkZGVkUHJvdG8SLgoHQWNjb3VudBgBIAEoCzIdLk15",
            "UmVwb3J0LkFjY291bnRJZFByb3RvEi0KBlByb2plahgCIAEoCzIdLk15UmVw",
            "b3J0LkNsaWVudElkUHJvdG8iTAolTm9tYnJlQWNjZXNBdXRvcmlzZWRFbWJl",
            "ZGRlZFByb3RvEiMKBlByb2plahgBIAEoCzITLk15UmVwb3J0Lk5vbVByb2pl",
            "dFByb3RvIn8KF0luZm9Qcm9qZXRFbWJlZGRlZFByb3RvEiMKBlByb2pldBgB",
            "IAEoCzITLk15UmVwb3J0Lk5vbVByb2pldFByb3RvEhAKCElzQWN0aWZzGAIg",
            "ASgIEhAKCElzR2xvYmFsGAMgASgIEhcKD0RhdGVTb2x2ZW5jeUJhc2UYBCAB",
            "KAkihAEKFlR1cGxlVXRpbGlzYXRldXJMaWNlbmNlEhEKCUlkVXRpbGlzYXQY",
            "ASABKAkSEQoJSWRMaWNlbmNlGAIgASgJEhEKCURlbWFuZGXDqRgDIAEoCBIQ",
            "CghBY2NvcmbDqRgEIAEoCBIOCgZJc0FkbWluGAUgASgIEg0KBVJvbGVzGAYg",
            "ASgJIvUBCi9UdXBsZVV0aWxpc2F0ZXVyTGljZW5jZU1pZ3JhdGlvblJlc3Bv",
            "bnNlUHJvdG8SEQoJSWRVdGlsaXNhdBgBIAEoCRJWChFMaXN0VXRpbGlzYXRl",
            "dXJzGAIgAygLMjsuTXlSZXBvcnQuVHVwbGVVc2VyR3JvdXBMaWNlbmNlTWln",
            "cmF0aW9uUmVzcG9uc2VQcm90by5VdGlsaXNhdGV1ciIqCgpVdGlsaXNhdGV1",
            "chINCgVSb2xlcxgBIAEoCRIMCgRBZG1pbhgCIAEoCCJUCh1MaXN0VXRpbGlz",
            "YXRldXJzTGljZW5jZVJlc3BvbnNlEjMKEXRhYmxlRXhjZWVkZW50RGF0YRgB",
            "IAEoCzIYLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZhbCLMAwocTGlzdFBlcnNp",
            "c3RhbmNlTGljZW5jZUNvbnRyYWludBIUCgpJU0FkbWluUHJvGAEgASgISAAS",
            "GAoOSVN1c2VyUHJvZmlsU2xpbBgCIAEoCEgAEiYKHFRhYmxlTWF4VXNlcnNB",
            "bGxvd2VkSW5MaWNlbnNlGAUgASgNEiYKHFRhYmxlTWF4U2Vzc2lvbnNBbGxv",
            "d2VkGAYgASgNEiYKHlRhYmxlTWF4VXNlckFjY291bnRzQWxsb3dlZBgHIAEo",
            "DRIoCiBNYXhMaWNlbnNlc0lzc3VlZEZvclNhbWVQcm9kdWN0GAggASgNEi8K",
            "KS5OdW1iZXJPZlVzZXJzQWxyZWFkeUltcG9ydGVkRnJvbU90aGVyU291cmNl",
            "GAkgASgNEicKH1RhYmxlUmVwYXJ0aXRpb25VdGlsaXNhdGV1cnNQUEwYCiAB",
            "KA0SOAowUmVwYXJ0aXRpb25QUExVdGlsaXNhdGV1cnNCeVNvdXJjZVRlbGVj",
            "aGFyZ2VtZW50GAsgASgNEioKJVRhYmxlTWF4VVRQcm9qZXRzQWxsb3dlZEZy",
            "aWVuZGx5X1RQHAwgASgNQgsKCVZhbHVlVHlwZSLkAQoIVXNlcklkTXkSSwoJ",
            "VXNlckFjY291bnQYASABKAsyNi5NeVJlcG9ydC5Bc3luY0xpY2VuY2VcSWRl",
            "bnRpZnlVc2VyX0lkZW50aWZ5VXNlckFjY291bnRNeRITCgtLZXlJZGVudGl0",
            "eRgCIAEoCRIRCglVc2VyTmFtZRgDIAEoCRIQCghNYWlsQWRkchgEIAEoCRIW",
            "Cg5Vc2VySWRlbnRpZnlJZBgFIAEoCRIPCgdIYXNoU2lkchgGIAEoCRISCgpL",
            "ZXlfU291cmNlGAcgASgJEhIKClVzZXJEb21haW4YCCABKAkSGAoQQXV0aGVu",
            "dGlmaWNhdGlvbhgJIAEoCSJHChJRdWVyeVBhcmFtZXRlcnNNeRIRCglTdHJp",
            "bmdJbmZvGAEgASgJEhEKCUJvb2xlYW5JbmYYAiABKAgiawobRXZlbnRIaXN0",
            "b3J5Tnl0cm9pZFN0YXJ0dXBNeRIcChRDcmVhdGlvbkRhdGVIaWd3b3lhdG8Y",
            "ASABKAkSFgoOQ3JlYXRvclVzZXJOYW1lGAIgASgJEhEKCU5vZGVOYW1lGAMg",
            "ASgJIi0KB0NsYWltbxIhChlVc2VyTmFtZUlkZW50aWZpZUVzc2lhbnnDqRgB",
            "IAEoBSKpAQoQVHJhY2UyWW91cnNlbGZNeRISCgpNZXRob2Q0SUlzRGMYASAB",
            "KAgSEgoKRnVsbF9Ub2tlbhgCIAEoCRISCglOYWlsZURvd24YAyABKAgSFAoM",
            "RmVycm1ldHVyZUR1GAQgASgIEhIKCkRldmlubFF1aV9Fchgq4gMCGAESEgoK",
            "RGV2aW5sUG91cXVvaRgr4gMCGAEirwIKEFRyYWNlWW91cnNlbGZNeRISCgpN",
            "ZXRob2Q0SUlzRGMYASABKAgSEgoKRnVsbF9Ub2tlbhgCIAEoCRJECg5VdGls",
            "aXNhdA12ZXVySWRTcWxNeRgDIAEoCzIsLk15UmVwb3J0LlF1ZXJ5UGFyYW1l",
            "dHJlc1VzZXJJZGVudGlmeUlkTXkSEgoKTmFpbGVEb3duGAQgASgIEhQKDEZl",
            "cnJtZXR1cmVEdRgFIAEoCBJCCg1OYXlsb3JfcFV0aWxOeRgGIAEoCzIrLk15",
            "UmVwb3J0LlByb3h5TG9nOldlYkJhY2tPZmZpY2VNeVVzZXJJRE15EkIKDlNl",
            "c3NpTWFpbk92ZXJyeRgHIAEoCzIqLk15UmVwb3J0LkV2ZW50SGlzdG9yeU55",
            "dHJvaWRTdGFydHVwTXkifQofUGVyc2lzdGFuY2VMaWNlbmNlSWRUYWJsZUxv",
            "Z1Byb3h5EhEKCVRva2VuVmFsdWUYASABKAkSEAoIVXNlckFsbG8YAiABKAkS",
            "DwoHTW95X0lkQ2wYBCABKAkSEAoIRGJfVHlwZU9sZBgFIAEoCSKcAgoGTXlB",
            "dXRoEhIKCk1ldGhvZDRJc0RjGAEgASgIEhIKCkZ1bGxfVG9rZW4YAiABKAkS",
            "NwoIQ2xhaW1fU2lkOBgDIAEoCzIlLk15UmVwb3J0LlF1ZXJ5UGFyYW1ldHJl",
            "c1VzZXJJZGVudGlmeUlkTXkSEgoKRGV2aW5sUXVpX0VyGB0gASgIEksKHkRl",
            "dmlubFBvdXFvaV9CYXNlNjRTZXJpYWxpc8OpchgeIAEoCzIjLk15UmVwb3J0",
            "LlRyYWNlMllvdXJzZWxmTXlIChBUcmFjZVVzZXJOYW1lTXkSFAoMVHJhY2Vf",
            "RXhpc3RlcxgBIAEoCBIPCgdNeV9Jc1NpZBgCIAEoCUILWgkuLzttZXRhZGF0",
            "YWIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes and links them to the imported descriptors passed in
      // the first array. Any type reference in the bytes that names a message in one of those
      // files, such as the protobuf wrapper types, must resolve there. The outer
      // GeneratedClrTypeInfo passes null for top-level enums and extensions. Its inner array is
      // matched by position to the messages in declaration order, and each string array is matched
      // by position to that message's fields. For example, the first entry's single "Id" binds the
      // first field of the first message. Entries whose fifth argument is "ValueType" declare one
      // oneof with that name, which the library uses to find the case accessor. Reordering entries
      // or names would bind properties to the wrong fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::TelbeZa.RPC.KernelReflection.Descriptor, global::TelbeZa.RPC.UtilisateurLicenceReflection.Descriptor, global::TelbeZa.RPC.IdentityReflection.Descriptor, global::TelbeZa.RPC.IdentityProviderReflection.Descriptor, global::TelbeZa.RPC.SerialReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AccountIdProto), global::TelbeZa.RPC.AccountIdProto.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ClientIdProto), global::TelbeZa.RPC.ClientIdProto.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.NomProjetProto), global::TelbeZa.RPC.NomProjetProto.Parser, new[]{ "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LicenceProErreurDTOProto), global::TelbeZa.RPC.LicenceProErreurDTOProto.Parser, new[]{ "Id", "NombreUtilisateursTerminoures", "NombreSessionsTerminoures", "NombreAccèsTerminoures", "SessionActuelleImpossibleCréée" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TupleUserGroupLicenceProto), global::TelbeZa.RPC.TupleUserGroupLicenceProto.Parser, new[]{ "IDUtilisat", "IDGroupe" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InfoAccountEmbeddedProto), global::TelbeZa.RPC.InfoAccountEmbeddedProto.Parser, new[]{ "Account", "Projet" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.NombreAccesAutorisedEmbeddedProto), global::TelbeZa.RPC.NombreAccesAutorisedEmbeddedProto.Parser, new[]{ "Projet" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InfoProjetEmbeddedProto), global::TelbeZa.RPC.InfoProjetEmbeddedProto.Parser, new[]{ "Projet", "IsActifs", "IsGlobal", "DateSolvencyBase" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TupleUtilisateurLicenceMigrationProto), global::TelbeZa.RPC.TupleUtilisateurLicenceMigrationProto.Parser, new[]{ "IdUtilisat", "IdLicence" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListUtilisateurLicenceMigrationProto), global::TelbeZa.RPC.ListUtilisateurLicenceMigrationProto.Parser, new[]{ "ListUtilisateurs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UtilisateurLicenceMigrationProto), global::TelbeZa.RPC.UtilisateurLicenceMigrationProto.Parser, new[]{ "IdUtilisat", "IdLicence", "Demandé", "Accord", "IsAdmin", "Roles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListGroupsLicenceProto), global::TelbeZa.RPC.RetourListGroupsLicenceProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListLicenceProErreurDTOProto), global::TelbeZa.RPC.RetourListLicenceProErreurDTOProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListEmbeddedLicenceDTOProto), global::TelbeZa.RPC.RetourListEmbeddedLicenceDTOProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourProjetDTOProto), global::TelbeZa.RPC.RetourProjetDTOProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourInfoAccountEmbeddedProto), global::TelbeZa.RPC.RetourInfoAccountEmbeddedProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourNombreAccesAutorisedEmbeddedProto), global::TelbeZa.RPC.RetourNombreAccesAutorisedEmbeddedProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourInfoProjetEmbeddedProto), global::TelbeZa.RPC.RetourInfoProjetEmbeddedProto.Parser, new[]{ "Value", "Retour" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListLicenceProErreurDTOProto), global::TelbeZa.RPC.ListLicenceProErreurDTOProto.Parser, new[]{ "Items" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.MyOpenIdProto), global::TelbeZa.RPC.MyOpenIdProto.Parser, new[]{ "Jwt", "MyReturn" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetUserByCompteLoginRequest), global::TelbeZa.RPC.GetUserByCompteLoginRequest.Parser, new[]{ "Login", "DomainName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModifierUtilisateurAsyncRequest), global::TelbeZa.RPC.ModifierUtilisateurAsyncRequest.Parser, new[]{ "CompteId", "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterSessionLicenceAsyncRequest), global::TelbeZa.RPC.AjouterSessionLicenceAsyncRequest.Parser, new[]{ "IdUtilisatrice", "IdCompte", "IdLog", "Demandé", "Accordé" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetUsersToReleaseByAccountLicenseTypeRequest), global::TelbeZa.RPC.GetUsersToReleaseByAccountLicenseTypeRequest.Parser, new[]{ "CompteId", "Type" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.IdCompteProjectRequest), global::TelbeZa.RPC.IdCompteProjectRequest.Parser, new[]{ "CompteId", "ProjetId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SetIsAutoriserIframeCenterRequest), global::TelbeZa.RPC.SetIsAutoriserIframeCenterRequest.Parser, new[]{ "IsAutoriserIframeCenter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetCompteByLoginRequest), global::TelbeZa.RPC.GetCompteByLoginRequest.Parser, new[]{ "GroupId", "Login" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterExtensionPersistanceLicenceRequest), global::TelbeZa.RPC.AjouterExtensionPersistanceLicenceRequest.Parser, new[]{ "Serial", "IdSource", "Constraints", "ListUtilisateurLicenceMigration", "ListClients" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.TestSerialServerRequest), global::TelbeZa.RPC.TestSerialServerRequest.Parser, new[]{ "MySerial" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterCompteAsyncRequest), global::TelbeZa.RPC.AjouterCompteAsyncRequest.Parser, new[]{ "GroupeNom", "GroupeId", "CompteType", "CreateurCompteId", "Compte" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModifierNomGroupeRequest), global::TelbeZa.RPC.ModifierNomGroupeRequest.Parser, new[]{ "GroupeId", "NouveauNom" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SyncLicensesVersionAsyncRequest), global::TelbeZa.RPC.SyncLicensesVersionAsyncRequest.Parser, new[]{ "ProductOfferVersionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ImporterUtilisateursPersistanceLicenceRequest), global::TelbeZa.RPC.ImporterUtilisateursPersistanceLicenceRequest.Parser, new[]{ "IdSource", "Utilisateurs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SupprimerSourceRequest), global::TelbeZa.RPC.SupprimerSourceRequest.Parser, new[]{ "IdSource" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterProjetsRequest), global::TelbeZa.RPC.AjouterProjetsRequest.Parser, new[]{ "IdSource" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SynchroniserLicencesRequest), global::TelbeZa.RPC.SynchroniserLicencesRequest.Parser, new[]{ "IdClient", "ListLicences", "ListProduits" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SetPasswordAdministrationServeurRequest), global::TelbeZa.RPC.SetPasswordAdministrationServeurRequest.Parser, new[]{ "IdAdministration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SetIsNFRRequest), global::TelbeZa.RPC.SetIsNFRRequest.Parser, new[]{ "IsNFR" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetAccountEmbeddedRequest), global::TelbeZa.RPC.GetAccountEmbeddedRequest.Parser, new[]{ "AccountId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetProjetEmbeddedRequest), global::TelbeZa.RPC.GetProjetEmbeddedRequest.Parser, new[]{ "ProjetId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModifierMotDePasseRequest), global::TelbeZa.RPC.ModifierMotDePasseRequest.Parser, new[]{ "LoginOrSid", "ClientId", "NewPassword" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GenererEtGetClientSecretEmbeddedRequest), global::TelbeZa.RPC.GenererEtGetClientSecretEmbeddedRequest.Parser, new[]{ "GroupId", "LoginUsename", "IsForProxy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetExtensionsInsideActifByClientIdRequest), global::TelbeZa.RPC.GetExtensionsInsideActifByClientIdRequest.Parser, new[]{ "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetCheminDuProjetRequest), global::TelbeZa.RPC.GetCheminDuProjetRequest.Parser, new[]{ "Projet" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetUserBySidRequest), global::TelbeZa.RPC.GetUserBySidRequest.Parser, new[]{ "Sid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetUsersEtGroupesDuCompteResponse), global::TelbeZa.RPC.GetUsersEtGroupesDuCompteResponse.Parser, new[]{ "Value", "TupleUserGroup" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetUtilisateurLicenceMigrationResponse), global::TelbeZa.RPC.GetUtilisateurLicenceMigrationResponse.Parser, new[]{ "Value", "Utilisateurs" }, new[]{ "ValueType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterUtilisateursAsyncResponse), global::TelbeZa.RPC.AjouterUtilisateursAsyncResponse.Parser, new[]{ "TableExceedentData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetOpenIdResponse), global::TelbeZa.RPC.GetOpenIdResponse.Parser, new[]{ "Value", "Response" }, new[]{ "ValueType" }, null, null, null)
          }));
    }
    #endregion
  }
}
#endregion Designer generated code
