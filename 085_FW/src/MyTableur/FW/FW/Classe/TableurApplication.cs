/*
 * Holds process-wide settings for which spreadsheet engine is used. The primary engine can be
 * changed at run time under a lock, and the secondary one is fixed.
 */
using MyTableur.FW.FW.MyEnum;

namespace MyTableur.FW.FW.Classe
{
    public static class TableurApplication
    {
        #region Primitifs non machine independant
        /// <summary>
        /// Holds the enum's default value until the setter is first called.
        /// </summary>
        private static EnumTableur _Tableur;
        
        private static readonly object _LockGetSetTableur = new object();
        private static readonly EnumTableur _TableurSecondaire = EnumTableur.DevExpressDocServer;
        #endregion

        #region Public methodes
        /// <summary>
        /// Every read and write goes through the same lock object, so concurrent callers see a
        /// whole value.
        /// </summary>
        public static EnumTableur Tableur
        {
            get
            {
                lock (_LockGetSetTableur)
                    return _Tableur;
            }
            set
            {
                lock (_LockGetSetTableur)
                    _Tableur = value;
            }
        }
        /// <summary>
        /// No lock is needed because the field is readonly and set when the type is initialised.
        /// </summary>
        public static EnumTableur TableurSecondaire
        {
            get => _TableurSecondaire;
        }
        #endregion
    }
}
