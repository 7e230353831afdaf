namespace MyCore.FW.Classe
{
    /// <summary>
    ///     Marque une propriété dont le type est composé (ses propres propriétés sont à parcourir).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ComplexTypeAttribute : Attribute
    {
    }

    /// <summary>
    ///     Marque un élément dont le texte n'est pas à traduire ; <see cref="Raison"/> dit pourquoi.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed partial class NotLocalizableAttribute : Attribute
    {
        public NotLocalizableAttribute() { }

        public NotLocalizableAttribute(string raison)
        {
            Raison = raison;
        }

        public string Raison { get; }
    }
}
