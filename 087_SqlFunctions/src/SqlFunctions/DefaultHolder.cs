namespace SqlFunctions
{
    /// <summary>
    /// Holder of a combination rule
    /// </summary>
    internal partial class DefaultHolder
    {
        /// <summary>
        /// Combination rule
        /// </summary>
        HolderValue rule;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="qs">Combination rule</param>
        private DefaultHolder(HolderValue qs)
        {
            // The rule is fixed at construction; the shared default instance uses OR.
            rule = qs;
        }
        
        /// <summary>
        /// Default holder
        /// </summary>
        public static DefaultHolder Default = new DefaultHolder(HolderValue.Or);
    }

}
