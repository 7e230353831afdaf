/*
 * Builds the protobuf file descriptor for the CenterAPI schema once per process and exposes it
 * through a read-only static property. The static constructor joins the strings returned by many
 * c.cw calls, decodes the result from base64 into serialized descriptor bytes, and passes those
 * bytes to FileDescriptor.FromGeneratedCode. Along with the bytes it passes four dependency
 * descriptors and a table that binds each generated enum and message class in TelbeZa.RPC to its
 * schema entry. The first access to any static member of the class runs the whole build before
 * returning, so callers never see a half-built descriptor.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace TelbeZa.RPC {

  /// <summary>Holder for reflection information generated from CenterAPI.proto</summary>
  public static class CenterAPIReflection {

    #region Descriptor
    /// <summary>File descriptor for CenterAPI.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The getter only returns the field. The runtime finishes the static constructor before any
      // static member is used, so in normal use ge has already been assigned here. If the
      // constructor threw, every later read of this property throws TypeInitializationException
      // instead of returning null.
      get { return ge; }
    }
    /// <summary>
    /// Only the static constructor writes this field, and nothing reassigns it afterwards. Every
    /// caller of Descriptor therefore shares the same FileDescriptor instance for the life of the
    /// process.
    /// </summary>
    private static pbr::FileDescriptor ge;

    /// <summary>
    /// The CLR runs a static constructor at most once per type, and other threads block until it
    /// finishes. The order inside is required: the bytes must be decoded before FromGeneratedCode
    /// can parse them. A failure in either step leaves the whole class unusable for the rest of the
    /// process.
    /// </summary>
    static CenterAPIReflection() {
      // string.Concat joins the pieces in array order, and only the joined string is decoded. A
      // single piece therefore does not need to be valid base64 on its own, but reordering,
      // dropping or adding any c.cw call changes every byte that follows. Convert.FromBase64String
      // throws FormatException if the joined text has an invalid character or a bad length or
      // padding. That exception then surfaces as the static constructor's failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(new string[] {
            global::c.cw(-1903267162), global::c.cw(-1903267227), global::c.cw(-1903267288), global::c.cw(-1903266833),
            global::c.cw(-1903266894), global::c.cw(-1903266959), global::c.cw(-1903267020), global::c.cw(-1903267589),
            global::c.cw(-1903267650), global::c.cw(-1903267715), global::c.cw(-1903267840), global::c.cw(-1903267385),
            global::c.cw(-1903267446), global::c.cw(-1903267511), global::c.cw(-1903267572), global::c.cw(-1903266093),
            global::c.cw(-1903266154), global::c.cw(-1903266219), global::c.cw(-1903266280), global::c.cw(-1903265825),
            global::c.cw(-1903265950), global::c.cw(-1903266015), global::c.cw(-1903266588), global::c.cw(-1903266645),
            global::c.cw(-1903266706), global::c.cw(-1903266771), global::c.cw(-1903266320), global::c.cw(-1903266377),
            global::c.cw(-1903266438), global::c.cw(-1903266503), global::c.cw(-1903265028), global::c.cw(-1903265149),
            global::c.cw(-1903265210), global::c.cw(-1903265275), global::c.cw(-1903264824), global::c.cw(-1903264881),
            global::c.cw(-1903264942), global::c.cw(-1903265007), global::c.cw(-1903265580), global::c.cw(-1903265637),
            global::c.cw(-1903265698), global::c.cw(-1903265763), global::c.cw(-1903265376), global::c.cw(-1903265433),
            global::c.cw(-1903265494), global::c.cw(-1903264023), global::c.cw(-1903264084), global::c.cw(-1903264141),
            global::c.cw(-1903264202), global::c.cw(-1903263755), global::c.cw(-1903263816), global::c.cw(-1903263873),
            global::c.cw(-1903263998), global::c.cw(-1903264575), global::c.cw(-1903264636), global::c.cw(-1903264693),
            global::c.cw(-1903264754), global::c.cw(-1903264307), global::c.cw(-1903264368), global::c.cw(-1903264425),
            global::c.cw(-1903264486), global::c.cw(-1903271207), global::c.cw(-1903271268), global::c.cw(-1903271389),
            global::c.cw(-1903270938), global::c.cw(-1903271003), global::c.cw(-1903271064), global::c.cw(-1903271121),
            global::c.cw(-1903271694), global::c.cw(-1903271759), global::c.cw(-1903271820), global::c.cw(-1903271877),
            global::c.cw(-1903271426), global::c.cw(-1903271491), global::c.cw(-1903271616), global::c.cw(-1903271673),
            global::c.cw(-1903270198), global::c.cw(-1903270263), global::c.cw(-1903270324), global::c.cw(-1903270381),
            global::c.cw(-1903269930), global::c.cw(-1903269995), global::c.cw(-1903270056), global::c.cw(-1903270113),
            global::c.cw(-1903270750), global::c.cw(-1903270815), global::c.cw(-1903270876), global::c.cw(-1903270421),
            global::c.cw(-1903270482), global::c.cw(-1903270547), global::c.cw(-1903270608), global::c.cw(-1903269129),
            global::c.cw(-1903269190), global::c.cw(-1903269255), global::c.cw(-1903269316), global::c.cw(-1903268925),
            global::c.cw(-1903268986), global::c.cw(-1903269051), global::c.cw(-1903269112), global::c.cw(-1903269681),
            global::c.cw(-1903269742), global::c.cw(-1903269807), global::c.cw(-1903269868), global::c.cw(-1903269413),
            global::c.cw(-1903269474), global::c.cw(-1903269539), global::c.cw(-1903268128), global::c.cw(-1903268185),
            global::c.cw(-1903268246), global::c.cw(-1903268311), global::c.cw(-1903267860), global::c.cw(-1903267917),
            global::c.cw(-1903267978), global::c.cw(-1903268043), global::c.cw(-1903268616), global::c.cw(-1903268673),
            global::c.cw(-1903268798), global::c.cw(-1903268863), global::c.cw(-1903268412), global::c.cw(-1903268469),
            global::c.cw(-1903268530), global::c.cw(-1903268595), global::c.cw(-1903275312), global::c.cw(-1903275369),
            global::c.cw(-1903275430), global::c.cw(-1903275495), global::c.cw(-1903275044), global::c.cw(-1903275165),
            global::c.cw(-1903275226), global::c.cw(-1903275803), global::c.cw(-1903275864), global::c.cw(-1903275921),
            global::c.cw(-1903275982), global::c.cw(-1903275535), global::c.cw(-1903275596), global::c.cw(-1903275653),
            global::c.cw(-1903275714), global::c.cw(-1903274243), global::c.cw(-1903274368), global::c.cw(-1903274425),
            global::c.cw(-1903274486), global::c.cw(-1903274039), global::c.cw(-1903274100), global::c.cw(-1903274157),
            global::c.cw(-1903274218), global::c.cw(-1903274795), global::c.cw(-1903274856), global::c.cw(-1903274913),
            global::c.cw(-1903274526), global::c.cw(-1903274591), global::c.cw(-1903274652), global::c.cw(-1903274709),
            global::c.cw(-1903273234), global::c.cw(-1903273299), global::c.cw(-1903273360), global::c.cw(-1903273417),
            global::c.cw(-1903272966), global::c.cw(-1903273031), global::c.cw(-1903273092), global::c.cw(-1903273213),
            global::c.cw(-1903273786), global::c.cw(-1903273851), global::c.cw(-1903273912), global::c.cw(-1903273969),
            global::c.cw(-1903273518), global::c.cw(-1903273583), global::c.cw(-1903273644), global::c.cw(-1903273701),
            global::c.cw(-1903272226), global::c.cw(-1903272291), global::c.cw(-1903272416), global::c.cw(-1903271961),
            global::c.cw(-1903272022), global::c.cw(-1903272087), global::c.cw(-1903272148), global::c.cw(-1903272717),
            global::c.cw(-1903272778), global::c.cw(-1903272843), global::c.cw(-1903272904), global::c.cw(-1903272449),
            global::c.cw(-1903272574), global::c.cw(-1903272639), global::c.cw(-1903272700), global::c.cw(-1903279413),
            global::c.cw(-1903279474), global::c.cw(-1903279539), global::c.cw(-1903279600), global::c.cw(-1903279145),
            global::c.cw(-1903279206), global::c.cw(-1903279271), global::c.cw(-1903279332), global::c.cw(-1903279965),
            global::c.cw(-1903280026), global::c.cw(-1903264368), global::c.cw(-1903280091), global::c.cw(-1903279640),
            global::c.cw(-1903279697), global::c.cw(-1903279758), global::c.cw(-1903279823), global::c.cw(-1903278348),
            global::c.cw(-1903278405), global::c.cw(-1903278466), global::c.cw(-1903278531), global::c.cw(-1903278144),
            global::c.cw(-1903278201), global::c.cw(-1903278262), global::c.cw(-1903278327), global::c.cw(-1903278900),
            global::c.cw(-1903278957), global::c.cw(-1903279018), global::c.cw(-1903279083), global::c.cw(-1903278632),
            global::c.cw(-1903278689), global::c.cw(-1903278814), global::c.cw(-1903277343), global::c.cw(-1903277404),
            global::c.cw(-1903277461), global::c.cw(-1903277522), global::c.cw(-1903277075), global::c.cw(-1903277136),
            global::c.cw(-1903277193), global::c.cw(-1903277254), global::c.cw(-1903277831), global::c.cw(-1903277892),
            global::c.cw(-1903278013), global::c.cw(-1903278074), global::c.cw(-1903277627), global::c.cw(-1903277688),
            global::c.cw(-1903277745), global::c.cw(-1903277806), global::c.cw(-1903276335), global::c.cw(-1903276396),
            global::c.cw(-1903276453), global::c.cw(-1903276514), global::c.cw(-1903276067), global::c.cw(-1903276192),
            global::c.cw(-1903276249), global::c.cw(-1903276822), global::c.cw(-1903276887), global::c.cw(-1903276948),
            global::c.cw(-1903277005), global::c.cw(-1903276554), global::c.cw(-1903276619), global::c.cw(-1903276680),
            global::c.cw(-1903276737), global::c.cw(-1903283518), global::c.cw(-1903283583), global::c.cw(-1903283644),
            global::c.cw(-1903283701), global::c.cw(-1903283250), global::c.cw(-1903283315), global::c.cw(-1903283376),
            global::c.cw(-1903283433), global::c.cw(-1903284006), global::c.cw(-1903284071), global::c.cw(-1903284132),
            global::c.cw(-1903283741), global::c.cw(-1903283802), global::c.cw(-1903283867), global::c.cw(-1903283928) }));
      // FromGeneratedCode parses the bytes and checks the dependency array against the imports
      // listed in the descriptor. It then links each generated class to its schema entry. The
      // first GeneratedClrTypeInfo lists the two enum types, then null for extensions, then one
      // entry per message: the class, its static Parser, property names in field order, oneof
      // names or null, and null nested types. There are 55 message entries, and their order and
      // name counts must match the schema, or the build throws. For example, GetValeurTextResponse
      // passes two property names and one oneof name, while GetProjectsRequest passes three
      // property names and no oneof.
      ge = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::MyIdentity.RPC.IdentityReflection.Descriptor, global::MyKernel.RPC.KernelReflection.Descriptor, global::VelmeRex.RPC.SerialReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::TelbeZa.RPC.EnumSorterProto), typeof(global::TelbeZa.RPC.EnumTypeExportProto), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetProjectsRequest), global::TelbeZa.RPC.GetProjectsRequest.Parser, new[]{ global::c.cw(-1903283957), global::c.cw(-1903283946), global::c.cw(-1903283939) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DefineConditionsRequest), global::TelbeZa.RPC.DefineConditionsRequest.Parser, new[]{ global::c.cw(-1903282456), global::c.cw(-1903282441), global::c.cw(-1903282494) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DefineMaitreDetailRequest), global::TelbeZa.RPC.DefineMaitreDetailRequest.Parser, new[]{ global::c.cw(-1903282487), global::c.cw(-1903282476), global::c.cw(-1903282525), global::c.cw(-1903282514) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ValeursMaitreDetail), global::TelbeZa.RPC.ValeursMaitreDetail.Parser, new[]{ global::c.cw(-1903282507), global::c.cw(-1903282560) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DeleteCalculRequest), global::TelbeZa.RPC.DeleteCalculRequest.Parser, new[]{ global::c.cw(-1903282545) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.EnregistrerAuditDashboardApiRequest), global::TelbeZa.RPC.EnregistrerAuditDashboardApiRequest.Parser, new[]{ global::c.cw(-1903282534), global::c.cw(-1903282591) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.EnregistrerAuditDashboardApiResponse), global::TelbeZa.RPC.EnregistrerAuditDashboardApiResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282567) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurTextRequest), global::TelbeZa.RPC.GetValeurTextRequest.Parser, new[]{ global::c.cw(-1903282593), global::c.cw(-1903282646), global::c.cw(-1903282639) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurTextResponse), global::TelbeZa.RPC.GetValeurTextResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282628) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurTextProto), global::TelbeZa.RPC.GetValeurTextProto.Parser, new[]{ global::c.cw(-1903282672), global::c.cw(-1903282657) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ResultTextDTOProto), global::TelbeZa.RPC.ResultTextDTOProto.Parser, new[]{ global::c.cw(-1903282198), global::c.cw(-1903282191), global::c.cw(-1903282180) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurListingRequest), global::TelbeZa.RPC.GetValeurListingRequest.Parser, new[]{ global::c.cw(-1903282229), global::c.cw(-1903282218), global::c.cw(-1903282211), global::c.cw(-1903282264) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurTableauCroiseRequest), global::TelbeZa.RPC.GetValeurTableauCroiseRequest.Parser, new[]{ global::c.cw(-1903282249), global::c.cw(-1903282302), global::c.cw(-1903282295), global::c.cw(-1903282284) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse), global::TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282333) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurListingTableauCroiseChartProto), global::TelbeZa.RPC.GetValeurListingTableauCroiseChartProto.Parser, new[]{ global::c.cw(-1903282360), global::c.cw(-1903282345) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurCartoRequest), global::TelbeZa.RPC.GetValeurCartoRequest.Parser, new[]{ global::c.cw(-1903282398), global::c.cw(-1903282391), global::c.cw(-1903282380), global::c.cw(-1903282429) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurCartoResponse), global::TelbeZa.RPC.GetValeurCartoResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282418) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurCartoProto), global::TelbeZa.RPC.GetValeurCartoProto.Parser, new[]{ global::c.cw(-1903282973), global::c.cw(-1903282962) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurParDefautConditionRequest), global::TelbeZa.RPC.GetValeurParDefautConditionRequest.Parser, new[]{ global::c.cw(-1903282955), global::c.cw(-1903283008), global::c.cw(-1903282993) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurParDefautConditionResponse), global::TelbeZa.RPC.GetValeurParDefautConditionResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282982) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurParDefautConditionProto), global::TelbeZa.RPC.GetValeurParDefautConditionProto.Parser, new[]{ global::c.cw(-1903283016), global::c.cw(-1903283065) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurConditionRequest), global::TelbeZa.RPC.GetValeurConditionRequest.Parser, new[]{ global::c.cw(-1903283054), global::c.cw(-1903283047), global::c.cw(-1903283100), global::c.cw(-1903283085), global::c.cw(-1903283074), global::c.cw(-1903283131) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurConditionResponse), global::TelbeZa.RPC.GetValeurConditionResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903283120) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurConditionProto), global::TelbeZa.RPC.GetValeurConditionProto.Parser, new[]{ global::c.cw(-1903283159), global::c.cw(-1903283148) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurKPIRequest), global::TelbeZa.RPC.GetValeurKPIRequest.Parser, new[]{ global::c.cw(-1903283197), global::c.cw(-1903283186), global::c.cw(-1903283179), global::c.cw(-1903282720) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurKPIResponse), global::TelbeZa.RPC.GetValeurKPIResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282705) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurKPIProto), global::TelbeZa.RPC.GetValeurKPIProto.Parser, new[]{ global::c.cw(-1903282750), global::c.cw(-1903282743) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetValeurReportChartRequest), global::TelbeZa.RPC.GetValeurReportChartRequest.Parser, new[]{ global::c.cw(-1903282732), global::c.cw(-1903282781), global::c.cw(-1903282770), global::c.cw(-1903282763) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExportReportRequest), global::TelbeZa.RPC.ExportReportRequest.Parser, new[]{ global::c.cw(-1903282816), global::c.cw(-1903282801), global::c.cw(-1903282790) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExportReportResponse), global::TelbeZa.RPC.ExportReportResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282847) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GenererCommentairePourBuilderRequest), global::TelbeZa.RPC.GenererCommentairePourBuilderRequest.Parser, new[]{ global::c.cw(-1903282828), global::c.cw(-1903282877) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GenererCommentairePourBuilderResponse), global::TelbeZa.RPC.GenererCommentairePourBuilderResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903282866) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ExportReportProto), global::TelbeZa.RPC.ExportReportProto.Parser, new[]{ global::c.cw(-1903282910), global::c.cw(-1903282903), global::c.cw(-1903282892) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetCalculRequest), global::TelbeZa.RPC.GetCalculRequest.Parser, new[]{ global::c.cw(-1903282941), global::c.cw(-1903282930) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.LicencePermissionsProto), global::TelbeZa.RPC.LicencePermissionsProto.Parser, new[]{ global::c.cw(-1903282923), global::c.cw(-1903281440), global::c.cw(-1903281425), global::c.cw(-1903281414), global::c.cw(-1903281471), global::c.cw(-1903281460), global::c.cw(-1903281445), global::c.cw(-1903281498) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetCalculResponse), global::TelbeZa.RPC.GetCalculResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903281491) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetCalculProto), global::TelbeZa.RPC.GetCalculProto.Parser, new[]{ global::c.cw(-1903281475), global::c.cw(-1903281528) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.CalculIdDTOProto), global::TelbeZa.RPC.CalculIdDTOProto.Parser, new[]{ global::c.cw(-1903281513) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.UtilisateurCenterProto), global::TelbeZa.RPC.UtilisateurCenterProto.Parser, new[]{ global::c.cw(-1903281566), global::c.cw(-1903281559), global::c.cw(-1903281548), global::c.cw(-1903281597), global::c.cw(-1903281586) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DasboardProto), global::TelbeZa.RPC.DasboardProto.Parser, new[]{ global::c.cw(-1903281579) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDashboardResponse), global::TelbeZa.RPC.GetDashboardResponse.Parser, new[]{ global::c.cw(-1903281632), global::c.cw(-1903282580) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDashboardByIdProto), global::TelbeZa.RPC.GetDashboardByIdProto.Parser, new[]{ global::c.cw(-1903281619), global::c.cw(-1903281608), global::c.cw(-1903281657), global::c.cw(-1903281646) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DistributionProto), global::TelbeZa.RPC.DistributionProto.Parser, new[]{ global::c.cw(-1903281639) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.DossierCenterProto), global::TelbeZa.RPC.DossierCenterProto.Parser, new[]{ global::c.cw(-1903281180) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetAllDashboardsAndDistributionsResponse), global::TelbeZa.RPC.GetAllDashboardsAndDistributionsResponse.Parser, new[]{ global::c.cw(-1903281632), global::c.cw(-1903282580) }, new[]{ global::c.cw(-1903282606) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.PasserDiffusionCommeLuRequest), global::TelbeZa.RPC.PasserDiffusionCommeLuRequest.Parser, new[]{ global::c.cw(-1903281165), global::c.cw(-1903281154) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDistributionFileRequest), global::TelbeZa.RPC.GetDistributionFileRequest.Parser, new[]{ global::c.cw(-1903281211), global::c.cw(-1903281200), global::c.cw(-1903281185) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetDistributionFileResponse), global::TelbeZa.RPC.GetDistributionFileResponse.Parser, new[]{ global::c.cw(-1903281632), global::c.cw(-1903282580) }, new[]{ global::c.cw(-1903281238) }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.FileDownloadProto), global::TelbeZa.RPC.FileDownloadProto.Parser, new[]{ global::c.cw(-1903281226), global::c.cw(-1903281219), global::c.cw(-1903281272) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.RetourAvecCodeErreurProto), global::TelbeZa.RPC.RetourAvecCodeErreurProto.Parser, new[]{ global::c.cw(-1903281257), global::c.cw(-1903281310) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.FavoriProto), global::TelbeZa.RPC.FavoriProto.Parser, new[]{ global::c.cw(-1903281303), global::c.cw(-1903281292) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetReportsAutorisedDashboardForUserRequest), global::TelbeZa.RPC.GetReportsAutorisedDashboardForUserRequest.Parser, new[]{ global::c.cw(-1903281341), global::c.cw(-1903281330), global::c.cw(-1903281323), global::c.cw(-1903281376) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.GetReportsAutorisedDashboardForUserResponse), global::TelbeZa.RPC.GetReportsAutorisedDashboardForUserResponse.Parser, new[]{ global::c.cw(-1903281361) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ConfigurationExterne), global::TelbeZa.RPC.ConfigurationExterne.Parser, new[]{ global::c.cw(-1903281350), global::c.cw(-1903281407), global::c.cw(-1903281396) }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::TelbeZa.RPC.ConfigurationExterneResponse), global::TelbeZa.RPC.ConfigurationExterneResponse.Parser, new[]{ global::c.cw(-1903282580), global::c.cw(-1903281381) }, new[]{ global::c.cw(-1903282606) }, null, null, null)
          }));
    }
    #endregion
  }
}
