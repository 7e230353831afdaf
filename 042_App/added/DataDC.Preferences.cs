using GalroVik.RUI.VueModele;
using MyData.RUI.MyPreference;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The user's preferences and the application's background work under the names that the model editor calls.
    /// </summary>
    public sealed partial class DataDC
    {
        internal PreferenceData GetSuppressionElementParam() => GetPreferenceData();

        internal PreferenceData PreferenceModeleIhmInfoExtension => GetPreferenceData();

        internal WorkerManager GetGestionnaireAttente() => workerManager;
    }
}
