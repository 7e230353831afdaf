namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// This interface gives read-only access to a name.
    /// </summary>
    public interface INom
    {
        /// <summary>
        /// Default Nom ReadOnly
        /// </summary>
        string Nom { get; }
    }

    /// <summary>
    /// The new keyword hides the read-only Nom and adds a setter, so code that sees only INom still
    /// has read access.
    /// </summary>
    public interface INomModifiable : INom
    {
        /// <summary>
        /// Default Nom ReadWrite
        /// </summary>
        new string Nom { get; set; }
    }


    /// <summary>
    /// NomAvantTraduction keeps the name as it was before translation, alongside the translated
    /// Nom.
    /// </summary>
    public interface INomTraduisible : INomModifiable, INom
    {
        string NomAvantTraduction { get; set; }
    }

}
