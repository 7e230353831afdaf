/*
 * Stores the loader type chosen at startup: Initialiser writes it through the private setter, and
 * TypeLoader returns it.
 */
using GalroVik.RUI.Vue;


namespace GalroVik.RUI.Vue.Resources
{
    public static partial class LoaderFileProduit
    {
        #region Variables
        /// <summary>
        /// Holds the enum's default zero value until Initialiser runs.
        /// </summary>
        private static EnumTypeLoader _typeLoader;
        #endregion
        #region P
        public static EnumTypeLoader TypeLoader => _typeLoader;
        private static void SetTypeLoader(EnumTypeLoader e) => _typeLoader = e;
        #endregion


        #region Public
        public static void Initialiser(EnumTypeLoader typeLoader)
        {
            SetTypeLoader(typeLoader);
        }
        #endregion


    }
}
