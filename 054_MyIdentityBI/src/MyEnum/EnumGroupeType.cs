namespace MyIdentity.BI.MyEnum
{
    /// <summary>
    /// Enumeration des types de groupe
    /// </summary>
    public enum EnumGroupeType
    {
        /// <summary>
        /// Groupe des utilisateurs
        /// </summary>
        User,
        /// <summary>
        /// Groupe des consommateurs Excel
        /// </summary>
        ConsumerExcel,
        /// <summary>
        /// Groupe des consommateurs Web
        /// </summary>
        ConsumerWeb
    }
}
