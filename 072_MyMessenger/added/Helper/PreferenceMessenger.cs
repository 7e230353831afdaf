using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyPreference;

namespace MyMessenger.RUI.Helper;

/// <summary>
/// The Messenger's preferences: the ones every program shares, with none of its own.
/// </summary>
public sealed class PreferenceMessenger : PreferenceBase
{
    public override ICopyable CreerInstance() => new PreferenceMessenger();
}
