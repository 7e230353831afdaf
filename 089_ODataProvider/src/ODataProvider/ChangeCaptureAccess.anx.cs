// anx, the third status of a change capture's position (PostgresCdcBase.cs's PostgresCdcBase: the slot holds no begin xid, 087's twin
// CdcReaderBase.GetPositionStatus gives akm there): 3, after anv 1 and anw 2, as 088's row paramInput 1, paramOutput 2,
// paramInOut 3 that anv/anw follow (RealDbDataAccess).
namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static readonly int anx = 3;
    }
}
