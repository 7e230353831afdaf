#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information.</summary>
  public static class SerialReflection {

    #region Descriptor
    /// <summary>File descriptor of the serial messages.</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached descriptor without building anything. The CLR runs the static
      // constructor before this getter's first use, so callers never see the field's unset value.
      // If that constructor throws, for example on bad Base64, every later access to this class
      // throws TypeInitializationException instead. Generated message classes read their own
      // descriptors from this object, so a failure here surfaces wherever any of those types is
      // first used.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never reassigned, so every caller shares one
    /// FileDescriptor instance. The descriptor graph it points to is what protobuf reflection, JSON
    /// formatting and parsing walk for the message types listed in the constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Runs once, on the first access to SerialReflection, and the CLR makes other threads that
    /// touch the class wait for it to finish. Every dependency descriptor passed below is read
    /// through its own static Descriptor property, so those reflection classes start up first. That
    /// order matters: a message here can only refer to Timestamp, the wrapper types or the identity
    /// and kernel types once their descriptors exist.
    /// </summary>
    static SerialReflection() {
      // The joined chunks must form valid Base64 text, or Convert.FromBase64String throws
      // FormatException and the class fails to initialize. The dependency array must include every
      // file the descriptor imports. In the type info, the first array lists the two enum types,
      // null means no file-level extensions, and the message entries must follow the messages'
      // order in the descriptor. Each entry gives the CLR type, its parser, property names and
      // oneof names. Every Retour... entry lists two property names and one oneof name, the same
      // call with the same argument supplying it in each, so they share one result-or-error shape.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(
          string.Concat(
            global::ChunkCache.uk(-549310663) + global::ChunkCache.uk(-549310596) +
            global::ChunkCache.uk(-549310529) + global::ChunkCache.uk(-549310494) +
            global::ChunkCache.uk(-549311451) + global::ChunkCache.uk(-549311384) +
            global::ChunkCache.uk(-549311317) + global::ChunkCache.uk(-549311250) +
            global::ChunkCache.uk(-549311151) + global::ChunkCache.uk(-549311084) +
            global::ChunkCache.uk(-549311017) + global::ChunkCache.uk(-549314022) +
            global::ChunkCache.uk(-549313955) + global::ChunkCache.uk(-549313920) +
            global::ChunkCache.uk(-549313853) + global::ChunkCache.uk(-549313786) +
            global::ChunkCache.uk(-549313719) + global::ChunkCache.uk(-549313652) +
            global::ChunkCache.uk(-549313585) + global::ChunkCache.uk(-549314510) +
            global::ChunkCache.uk(-549314443) + global::ChunkCache.uk(-549314376) +
            global::ChunkCache.uk(-549314309) + global::ChunkCache.uk(-549314242) +
            global::ChunkCache.uk(-549314207) + global::ChunkCache.uk(-549314140) +
            global::ChunkCache.uk(-549314073) + global::ChunkCache.uk(-549312982) +
            global::ChunkCache.uk(-549312915) + global::ChunkCache.uk(-549312816) +
            global::ChunkCache.uk(-549312749) + global::ChunkCache.uk(-549312682) +
            global::ChunkCache.uk(-549312615) + global::ChunkCache.uk(-549312548) +
            global::ChunkCache.uk(-549313505) + global::ChunkCache.uk(-549313470) +
            global::ChunkCache.uk(-549313403) + global::ChunkCache.uk(-549313336) +
            global::ChunkCache.uk(-549313269) + global::ChunkCache.uk(-549313202) +
            global::ChunkCache.uk(-549313103) + global::ChunkCache.uk(-549313036) +
            global::ChunkCache.uk(-549307849) + global::ChunkCache.uk(-549307782) +
            global::ChunkCache.uk(-549307715) + global::ChunkCache.uk(-549307680) +
            global::ChunkCache.uk(-549307613) + global::ChunkCache.uk(-549307546) +
            global::ChunkCache.uk(-549307479) + global::ChunkCache.uk(-549307412) +
            global::ChunkCache.uk(-549308369) + global::ChunkCache.uk(-549308270) +
            global::ChunkCache.uk(-549308203) + global::ChunkCache.uk(-549308136) +
            global::ChunkCache.uk(-549308069) + global::ChunkCache.uk(-549308002) +
            global::ChunkCache.uk(-549307967) + global::ChunkCache.uk(-549312982) +
            global::ChunkCache.uk(-549306876) + global::ChunkCache.uk(-549306809) +
            global::ChunkCache.uk(-549306742) + global::ChunkCache.uk(-549306675) +
            global::ChunkCache.uk(-549306576) + global::ChunkCache.uk(-549306509) +
            global::ChunkCache.uk(-549306442) + global::ChunkCache.uk(-549306375) +
            global::ChunkCache.uk(-549307332) + global::ChunkCache.uk(-549307265) +
            global::ChunkCache.uk(-549307230) + global::ChunkCache.uk(-549307163) +
            global::ChunkCache.uk(-549307096) + global::ChunkCache.uk(-549307029) +
            global::ChunkCache.uk(-549306962) + global::ChunkCache.uk(-549309935) +
            global::ChunkCache.uk(-549309868) + global::ChunkCache.uk(-549309801) +
            global::ChunkCache.uk(-549309734) + global::ChunkCache.uk(-549309667) +
            global::ChunkCache.uk(-549309632) + global::ChunkCache.uk(-549309565) +
            global::ChunkCache.uk(-549309498) + global::ChunkCache.uk(-549310455) +
            global::ChunkCache.uk(-549310388) + global::ChunkCache.uk(-549310321) +
            global::ChunkCache.uk(-549310222) + global::ChunkCache.uk(-549310155) +
            global::ChunkCache.uk(-549310088) + global::ChunkCache.uk(-549310021) +
            global::ChunkCache.uk(-549309954) + global::ChunkCache.uk(-549308895) +
            global::ChunkCache.uk(-549308828) + global::ChunkCache.uk(-549308761) +
            global::ChunkCache.uk(-549308694) + global::ChunkCache.uk(-549308627) +
            global::ChunkCache.uk(-549308528) + global::ChunkCache.uk(-549308461) +
            global::ChunkCache.uk(-549309418) + global::ChunkCache.uk(-549309351) +
            global::ChunkCache.uk(-549309284) + global::ChunkCache.uk(-549309217) +
            global::ChunkCache.uk(-549309182) + global::ChunkCache.uk(-549309115) +
            global::ChunkCache.uk(-549309048) + global::ChunkCache.uk(-549308981) +
            global::ChunkCache.uk(-549320178) + global::ChunkCache.uk(-549320079) +
            global::ChunkCache.uk(-549320012) + global::ChunkCache.uk(-549319945) +
            global::ChunkCache.uk(-549319878) + global::ChunkCache.uk(-549319811) +
            global::ChunkCache.uk(-549319776) + global::ChunkCache.uk(-549319709) +
            global::ChunkCache.uk(-549320666) + global::ChunkCache.uk(-549320599) +
            global::ChunkCache.uk(-549320532) + global::ChunkCache.uk(-549320465) +
            global::ChunkCache.uk(-549320366) + global::ChunkCache.uk(-549320299) +
            global::ChunkCache.uk(-549320232) + global::ChunkCache.uk(-549319141) +
            global::ChunkCache.uk(-549319074) + global::ChunkCache.uk(-549319039) +
            global::ChunkCache.uk(-549318972) + global::ChunkCache.uk(-549318905) +
            global::ChunkCache.uk(-549318838) + global::ChunkCache.uk(-549318771) +
            global::ChunkCache.uk(-549318672) + global::ChunkCache.uk(-549319629) +
            global::ChunkCache.uk(-549319562) + global::ChunkCache.uk(-549319495) +
            global::ChunkCache.uk(-549319428) + global::ChunkCache.uk(-549319361) +
            global::ChunkCache.uk(-549319326) + global::ChunkCache.uk(-549319259) +
            global::ChunkCache.uk(-549319192) + global::ChunkCache.uk(-549322197) +
            global::ChunkCache.uk(-549322130) + global::ChunkCache.uk(-549322031) +
            global::ChunkCache.uk(-549321964) + global::ChunkCache.uk(-549321897) +
            global::ChunkCache.uk(-549321830) + global::ChunkCache.uk(-549321763) +
            global::ChunkCache.uk(-549322752) + global::ChunkCache.uk(-549322685) +
            global::ChunkCache.uk(-549322618) + global::ChunkCache.uk(-549322551) +
            global::ChunkCache.uk(-549322484) + global::ChunkCache.uk(-549322417) +
            global::ChunkCache.uk(-549322318) + global::ChunkCache.uk(-549322251) +
            global::ChunkCache.uk(-549321160) + global::ChunkCache.uk(-549321093) +
            global::ChunkCache.uk(-549321026) + global::ChunkCache.uk(-549320991) +
            global::ChunkCache.uk(-549320924) + global::ChunkCache.uk(-549320857) +
            global::ChunkCache.uk(-549320790) + global::ChunkCache.uk(-549320723) +
            global::ChunkCache.uk(-549321648) + global::ChunkCache.uk(-549321581) +
            global::ChunkCache.uk(-549321514) + global::ChunkCache.uk(-549321447) +
            global::ChunkCache.uk(-549321380) + global::ChunkCache.uk(-549321313) +
            global::ChunkCache.uk(-549321278) + global::ChunkCache.uk(-549316091) +
            global::ChunkCache.uk(-549316024) + global::ChunkCache.uk(-549315957) +
            global::ChunkCache.uk(-549315890) + global::ChunkCache.uk(-549315791) +
            global::ChunkCache.uk(-549315724) + global::ChunkCache.uk(-549394946) +
            global::ChunkCache.uk(-549315657) + global::ChunkCache.uk(-549315590) +
            global::ChunkCache.uk(-549316547) + global::ChunkCache.uk(-549316512) +
            global::ChunkCache.uk(-549316445) + global::ChunkCache.uk(-549316378) +
            global::ChunkCache.uk(-549316311) + global::ChunkCache.uk(-549316244) +
            global::ChunkCache.uk(-549316177) + global::ChunkCache.uk(-549315054) +
            global::ChunkCache.uk(-549314987) + global::ChunkCache.uk(-549314920) +
            global::ChunkCache.uk(-549314853) + global::ChunkCache.uk(-549314786) +
            global::ChunkCache.uk(-549314751) + global::ChunkCache.uk(-549314684) +
            global::ChunkCache.uk(-549314617) + global::ChunkCache.uk(-549315574) +
            global::ChunkCache.uk(-549315507) + global::ChunkCache.uk(-549315408) +
            global::ChunkCache.uk(-549315341) + global::ChunkCache.uk(-549315274) +
            global::ChunkCache.uk(-549315207) + global::ChunkCache.uk(-549315140) +
            global::ChunkCache.uk(-549315073) + global::ChunkCache.uk(-549318110) +
            global::ChunkCache.uk(-549318043) + global::ChunkCache.uk(-549317976) +
            global::ChunkCache.uk(-549317909) + global::ChunkCache.uk(-549317842) +
            global::ChunkCache.uk(-549317743) + global::ChunkCache.uk(-549317676) +
            global::ChunkCache.uk(-549318633) + global::ChunkCache.uk(-549318566) +
            global::ChunkCache.uk(-549318499))),
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::MyIdentity.RPC.IdentityReflection.Descriptor, global::MyIdentityProvider.RPC.IdentityProviderReflection.Descriptor, global::MyIdentityProvider.BI.Licence.UtilisateurLicenceReflection.Descriptor, global::MyKernel.RPC.KernelReflection.Descriptor, }, new pbr::GeneratedClrTypeInfo(new[] {typeof(global::TelbeZa.RPC.EnumOptionExtensionProto), typeof(global::TelbeZa.RPC.EnumErreurLicenceLocativesProto), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.InfoCompteDTOProto), global::TelbeZa.RPC.InfoCompteDTOProto.Parser, new[]{ global::ChunkCache.uk(-549318520), global::ChunkCache.uk(-549318477), global::ChunkCache.uk(-549318466), global::ChunkCache.uk(-549318487), global::ChunkCache.uk(-549318444), global::ChunkCache.uk(-549318433) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourInfoCompteDTOProto), global::TelbeZa.RPC.RetourInfoCompteDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549318454) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExtensionDTOProto), global::TelbeZa.RPC.ExtensionDTOProto.Parser, new[]{ global::ChunkCache.uk(-549318405), global::ChunkCache.uk(-549318426), global::ChunkCache.uk(-549318383), global::ChunkCache.uk(-549318372), global::ChunkCache.uk(-549318393), global::ChunkCache.uk(-549318350), global::ChunkCache.uk(-549318339), global::ChunkCache.uk(-549318360), global::ChunkCache.uk(-549318317), global::ChunkCache.uk(-549318306), global::ChunkCache.uk(-549318327), global::ChunkCache.uk(-549318284), global::ChunkCache.uk(-549318273), global::ChunkCache.uk(-549318294), global::ChunkCache.uk(-549318251), global::ChunkCache.uk(-549318272), global::ChunkCache.uk(-549318261), global::ChunkCache.uk(-549318218), global::ChunkCache.uk(-549318239) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListExtensionDTOProto), global::TelbeZa.RPC.ListExtensionDTOProto.Parser, new[]{ global::ChunkCache.uk(-549318228) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourExtensionDTOProto), global::TelbeZa.RPC.RetourExtensionDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549318185) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListExtensionDTOProto), global::TelbeZa.RPC.RetourListExtensionDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549318201) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AuthLicenceDTOProto), global::TelbeZa.RPC.AuthLicenceDTOProto.Parser, new[]{ global::ChunkCache.uk(-549318152), global::ChunkCache.uk(-549318173), global::ChunkCache.uk(-549318162), global::ChunkCache.uk(-549317095), global::ChunkCache.uk(-549317116), global::ChunkCache.uk(-549317105), global::ChunkCache.uk(-549317062), global::ChunkCache.uk(-549317083), global::ChunkCache.uk(-549317040), global::ChunkCache.uk(-549317029), global::ChunkCache.uk(-549317050), global::ChunkCache.uk(-549317007), global::ChunkCache.uk(-549316996) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListeAuthLicenceDTOProto), global::TelbeZa.RPC.ListeAuthLicenceDTOProto.Parser, new[]{ global::ChunkCache.uk(-549317017) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListAuthLicenceDTOProto), global::TelbeZa.RPC.RetourListAuthLicenceDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549316974) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ProjetDTOProto), global::TelbeZa.RPC.ProjetDTOProto.Parser, new[]{ global::ChunkCache.uk(-549316987), global::ChunkCache.uk(-549316944), global::ChunkCache.uk(-549316933), global::ChunkCache.uk(-549316954), global::ChunkCache.uk(-549316911), global::ChunkCache.uk(-549316900), global::ChunkCache.uk(-549316921), global::ChunkCache.uk(-549316878), global::ChunkCache.uk(-549316867), global::ChunkCache.uk(-549316888) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListeProjetDTOProto), global::TelbeZa.RPC.ListeProjetDTOProto.Parser, new[]{ global::ChunkCache.uk(-549316845) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListProjetDTOProto), global::TelbeZa.RPC.RetourListProjetDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549316834) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UserDTOProto), global::TelbeZa.RPC.UserDTOProto.Parser, new[]{ global::ChunkCache.uk(-549316852), global::ChunkCache.uk(-549316809), global::ChunkCache.uk(-549316830), global::ChunkCache.uk(-549316819), global::ChunkCache.uk(-549316776), global::ChunkCache.uk(-549316797), global::ChunkCache.uk(-549316786), global::ChunkCache.uk(-549316743), global::ChunkCache.uk(-549316764), global::ChunkCache.uk(-549316753), global::ChunkCache.uk(-549316710) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListeUserDTOProto), global::TelbeZa.RPC.ListeUserDTOProto.Parser, new[]{ global::ChunkCache.uk(-549316731) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CategorieUserDTOProto), global::TelbeZa.RPC.CategorieUserDTOProto.Parser, new[]{ global::ChunkCache.uk(-549316688), global::ChunkCache.uk(-549316677), global::ChunkCache.uk(-549316698), global::ChunkCache.uk(-549316655), global::ChunkCache.uk(-549316644), global::ChunkCache.uk(-549316665) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterRetirerGroupeUtilisateurRequest), global::TelbeZa.RPC.AjouterRetirerGroupeUtilisateurRequest.Parser, new[]{ global::ChunkCache.uk(-549316622), global::ChunkCache.uk(-549316611), global::ChunkCache.uk(-549316632) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.NomCompteProto), global::TelbeZa.RPC.NomCompteProto.Parser, new[]{ global::ChunkCache.uk(-549317613) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourCompteSystemeDTOProto), global::TelbeZa.RPC.RetourCompteSystemeDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549317602) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CompteSystemeDTOProto), global::TelbeZa.RPC.CompteSystemeDTOProto.Parser, new[]{ global::ChunkCache.uk(-549317582), global::ChunkCache.uk(-549317571), global::ChunkCache.uk(-549317592), global::ChunkCache.uk(-549317549) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourConfigurationProxyProto), global::TelbeZa.RPC.RetourConfigurationProxyProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549317538) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SetPublicationManuelleEnAttenteRequest), global::TelbeZa.RPC.SetPublicationManuelleEnAttenteRequest.Parser, new[]{ global::ChunkCache.uk(-549317513), global::ChunkCache.uk(-549317534) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.MettreAJourCategoriesEtGroupesSystemesRequest), global::TelbeZa.RPC.MettreAJourCategoriesEtGroupesSystemesRequest.Parser, new[]{ global::ChunkCache.uk(-549317523), global::ChunkCache.uk(-549317480) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListeCategorieDTOProto), global::TelbeZa.RPC.ListeCategorieDTOProto.Parser, new[]{ global::ChunkCache.uk(-549317501) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListeCategorieDTOProto), global::TelbeZa.RPC.RetourListeCategorieDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549317490) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CategorieDTOProto), global::TelbeZa.RPC.CategorieDTOProto.Parser, new[]{ global::ChunkCache.uk(-549317441), global::ChunkCache.uk(-549317462), global::ChunkCache.uk(-549317419), global::ChunkCache.uk(-549317440), global::ChunkCache.uk(-549317429) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ListeCompteDTOProto), global::TelbeZa.RPC.ListeCompteDTOProto.Parser, new[]{ global::ChunkCache.uk(-549317386) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourListeCompteDTOProto), global::TelbeZa.RPC.RetourListeCompteDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549317407) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.AjouterGroupeRequest), global::TelbeZa.RPC.AjouterGroupeRequest.Parser, new[]{ global::ChunkCache.uk(-549317393), global::ChunkCache.uk(-549317350), global::ChunkCache.uk(-549317371) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CompteIdProto), global::TelbeZa.RPC.CompteIdProto.Parser, new[]{ global::ChunkCache.uk(-549317328) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModifierLicenceGroupeRequest), global::TelbeZa.RPC.ModifierLicenceGroupeRequest.Parser, new[]{ global::ChunkCache.uk(-549317317), global::ChunkCache.uk(-549317338), global::ChunkCache.uk(-549317295), global::ChunkCache.uk(-549317284), global::ChunkCache.uk(-549317305), global::ChunkCache.uk(-549317262), global::ChunkCache.uk(-549317251) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.BloquerUtilisateurRequest), global::TelbeZa.RPC.BloquerUtilisateurRequest.Parser, new[]{ global::ChunkCache.uk(-549317272), global::ChunkCache.uk(-549317229) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UserIdProto), global::TelbeZa.RPC.UserIdProto.Parser, new[]{ global::ChunkCache.uk(-549317218) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModifierIsActifUtilisateurRequest), global::TelbeZa.RPC.ModifierIsActifUtilisateurRequest.Parser, new[]{ global::ChunkCache.uk(-549317239), global::ChunkCache.uk(-549317196) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SupprimerSessionLicenceRequest), global::TelbeZa.RPC.SupprimerSessionLicenceRequest.Parser, new[]{ global::ChunkCache.uk(-549317185), global::ChunkCache.uk(-549317206), global::ChunkCache.uk(-549317163), global::ChunkCache.uk(-549317184) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourEmbeddedLicenceDTOProto), global::TelbeZa.RPC.RetourEmbeddedLicenceDTOProto.Parser, new[]{ global::ChunkCache.uk(-549393791), global::ChunkCache.uk(-549317173) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ModifierAffectationGroupeEmbeddedRequest), global::TelbeZa.RPC.ModifierAffectationGroupeEmbeddedRequest.Parser, new[]{ global::ChunkCache.uk(-549317126), global::ChunkCache.uk(-549317147), global::ChunkCache.uk(-549295600) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GroupeIdProto), global::TelbeZa.RPC.GroupeIdProto.Parser, new[]{ global::ChunkCache.uk(-549295589) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.MettreAJourLicencesEmbeddedRequest), global::TelbeZa.RPC.MettreAJourLicencesEmbeddedRequest.Parser, new[]{ global::ChunkCache.uk(-549295610), global::ChunkCache.uk(-549295567) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourNombreLicenceEmbeddedProto), global::TelbeZa.RPC.RetourNombreLicenceEmbeddedProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UpdateGroupNameRequest), global::TelbeZa.RPC.UpdateGroupNameRequest.Parser, new[]{ global::ChunkCache.uk(-549295556), global::ChunkCache.uk(-549295577) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ConfigurationProxyProto), global::TelbeZa.RPC.ConfigurationProxyProto.Parser, new[]{ global::ChunkCache.uk(-549295534), global::ChunkCache.uk(-549295523), global::ChunkCache.uk(-549295544), global::ChunkCache.uk(-549295501), global::ChunkCache.uk(-549295490) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SortieTraitementLicenceProto), global::TelbeZa.RPC.SortieTraitementLicenceProto.Parser, new[]{ global::ChunkCache.uk(-549295511), global::ChunkCache.uk(-549295468), global::ChunkCache.uk(-549295457), global::ChunkCache.uk(-549295478), global::ChunkCache.uk(-549295435), global::ChunkCache.uk(-549295456), global::ChunkCache.uk(-549295445), global::ChunkCache.uk(-549295402), global::ChunkCache.uk(-549295423), global::ChunkCache.uk(-549295412) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourSortieTraitementLicenceProto), global::TelbeZa.RPC.RetourSortieTraitementLicenceProto.Parser, new[]{ global::ChunkCache.uk(-549398673), global::ChunkCache.uk(-549393791) }, new[]{ global::ChunkCache.uk(-549393759) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.SortieAttributionLicenceProto), global::TelbeZa.RPC.SortieAttributionLicenceProto.Parser, new[]{ global::ChunkCache.uk(-549295369), global::ChunkCache.uk(-549295390), global::ChunkCache.uk(-549295379), global::ChunkCache.uk(-549295336), global::ChunkCache.uk(-549295357), global::ChunkCache.uk(-549295346), global::ChunkCache.uk(-549295303) }, null, null, null, null)
          }));
    }
    #endregion

  }
}
#endregion Designer generated code
