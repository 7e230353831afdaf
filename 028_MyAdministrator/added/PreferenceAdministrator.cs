using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyPreference;

namespace MyAdministrator.RUI.Helper
{
    /// <summary>
    /// The Administrator's preferences: the ones every program shares, with none of its own.
    /// </summary>
    public sealed class PreferenceAdministrator : PreferenceBase
    {
        public override ICopyable CreerInstance() => new PreferenceAdministrator();
    }
}
