namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Keys of the connection string parameters that ConnectionStringHelper handles apart.
    /// </summary>
    public static class DbTypeExpressConstantes
    {
        /// <summary>Parameter holding, as one block, every parameter that has no field of its own.</summary>
        public const string ADDITIONAL_PARAM = "AdditionalParam";
    }

    public static class UseSqlDependencyGlobalConstantes
    {
        public const string PROPERTY_NAME = "UseSqlDependency";
    }
}
