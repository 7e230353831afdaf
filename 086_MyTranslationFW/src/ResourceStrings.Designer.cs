using System.CodeDom.Compiler;

/// <summary>
///   Une classe de ressource fortement typée destinée, entre autres choses, à la consultation des chaînes localisées.
/// </summary>
// Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder à l'aide d'un outil, comme ResGen ou Visual Studio.
// Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen avec l'option /str ou régénérez votre projet VS.
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCode]
internal sealed partial class ResourceStrings {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;

    internal ResourceStrings() {
    }
}
