namespace App.Views
{
    /// <summary>
    /// Keys of the table box's pictures in the vector images' dictionary (ResourceImagesVectorielles.DictionaryVectoriels).
    /// </summary>
    internal static class ImagesPath
    {
        public const string VerrouillerLaPosition = "pictoCAL_VerrouillerLaPosition";
        public const string DeverrouillerLaPosition = "pictoCAL_DeverrouillerLaPosition";
        public const string TailleInitiale = "pictoCAL_TailleInitiale";
        public const string AdapterLaTaille = "pictoCAL_AdapterLaTaille";
    }
}
