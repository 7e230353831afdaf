/*
 * Fixed, read-only description of an element for the obsolescence interface. Identifier, name,
 * description and impact type are set once by the constructor, and the element is always visible
 * and never reported obsolete.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

internal sealed class ObsoleteElement : IElementObsolete
{
    private readonly string _Nom;
    private readonly string _Identifiant;
    private readonly string _Description;
    private readonly EnumImpactEtDependanceTypeItemImpacted _Type;

    public ObsoleteElement(string identifiant, string nom, string description, EnumImpactEtDependanceTypeItemImpacted type)
    {
        _Identifiant = identifiant;
        _Nom = nom;
        _Description = description;
        _Type = type;
    }

    public string Nom => _Nom;

    public string Identifiant => _Identifiant;

    /// <summary>
    /// A new Obsolescence instance is built on each read, so callers never share one stored object.
    /// </summary>
    public Obsolescence Obsolescence => new Obsolescence {IsObsolete = false};

    public string Description => _Description;
    public EnumImpactEtDependanceTypeItemImpacted Type => _Type;
    public bool IsVisible => true;
}
