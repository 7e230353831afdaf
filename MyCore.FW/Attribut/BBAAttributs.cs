namespace MyCore.FW.Attribut
{
    /// <summary>
    ///     Marque un vue-modèle pour lequel un vue-modèle "BBA" est généré.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class GenerateVueModelePourBBAAttribute : Attribute
    {
    }

    /// <summary>
    ///     Exclut un membre de la génération "BBA".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false)]
    public sealed partial class NePasGenererPourBBAAttribute : Attribute
    {
    }
}
