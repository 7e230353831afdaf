// The options of a script run and the engine-wide feature flags, like their readable twin, 087's ResourceSettings
// (the same static flags and the same two options that 087's MetadataCacheManager sets where 089's EntityProvider
// sets these): C(flag) reads a flag, N(flag, value) sets it (087's GetFlag/SetFlag: flags 0 and 1 on unless set off,
// the others off unless set on, 64 and above always off; 10, 2 and 3 set off when the class loads); jnl, whether the
// run is a driver's own script (IsScripted), and G, whether the rows it gives out are read only, so that a sink
// copies a row before it keeps it (IsReadOnly; 089's CallKeyword reads G where 087's flush keywords read IsReadOnly).
namespace ODataProvider {
    internal sealed partial class FeatureFlags {
        private static readonly object flagLock = new object();
        private static long flagBits;

        public bool jnl;
        public bool G;

        static FeatureFlags() {
            N(10, false);
            N(2, false);
            N(3, false);
        }

        public static void N(int flag, bool value) {
            if (flag >= 64) {
                return;
            }
            lock (flagLock) {
                if (value ^ IsDefaultOn(flag)) {
                    flagBits &= ~(1L << flag);
                }
                else {
                    flagBits |= 1L << flag;
                }
            }
        }

        public static bool C(int flag) {
            if (flag >= 64) {
                return false;
            }
            return ((flagBits >> flag & 1L) == 0L) ^ IsDefaultOn(flag);
        }

        private static bool IsDefaultOn(int flag) {
            return flag == 0 || flag == 1;
        }
    }
}
