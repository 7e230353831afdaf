/*
 * Dashboard client built on GrpcClientHelper; GetObjetAsync returns a new DasboardProto with
 * DashboardDTO left null, whatever appId is passed.
 */
using Grpc.Core;
using ModellBD;
using MyCore.BI;
using MyCore.FW;
using MyException.FW;
using MyPersistance.FW;
using MyUpdater.FW;
using TelbeZa.RPC;
using GuidProto = global::TelbeZa.RPC.GuidProto;
using VelmeRex.BI;

namespace VelmeRex.RPC.Client
{
    public class DashboardPersistanceService : GrpcClientHelper
    {

        public async Task<DasboardProto> GetObjetAsync(Guid appId)
        {
            var response = new DasboardProto();
            return response;
        }



    }
}
