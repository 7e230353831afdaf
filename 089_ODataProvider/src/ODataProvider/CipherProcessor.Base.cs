// What CipherProcessor needs of its base and owner: its settings hook and error event under its own names on Buffers (090's
// ConfigBase.ProcessProperty/ReportMessage), and its owner's events (090's ILinkSink): the CipherWrapper, whose
// ICipherEvents they are.
namespace ODataProvider {
    internal partial class Buffers {
        // 088's EmptyBytes.Qj as CipherProcessor names it: FL, the component's hook, hands each setting here; the base knows
        // UseFIPSCompliantAPI
        protected internal virtual string ApplyProperty(ArgumentReader request) {
            if (request.pa("UseFIPSCompliantAPI")) {
                if (request.pM()) {
                    return hdr.ToString();
                }
                hdr = request.pe();
            }
            return "";
        }

        // 090's ConfigBase.ReportMessage (089's ReportError as CipherProcessor names it): the component's error event; the base does nothing
        public virtual void HandleMessage(int code, string message) { }
    }

    // 090's ILinkSink: the owner of a CipherProcessor that hears its events, qs an error (code, message), qx the progress
    internal interface ProgressReporter {
        void qs(int code, string message);

        void qx(long bytesProcessed, int percent);
    }
}
