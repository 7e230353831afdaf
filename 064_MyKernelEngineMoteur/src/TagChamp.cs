using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.Engine.Moteur;


/// <summary>
/// Tag servant pour les champs intermÃ©diaire dâ€™un calcul
/// </summary>
public sealed class TagChamp : ITag
{
    /// <summary>
    /// All fields are readonly and set once in the constructor, so a tag never changes after
    /// creation.
    /// </summary>
    private readonly int _id;
    private readonly EnumChamp _enumChamp;
    private readonly int _index;
    private readonly IChampSQL _champ;

    /// <summary>
    /// constructeur par dÃ©faut
    /// </summary>
    /// <param name="id">Id des champs</param>
    /// <param name="type">Type des champs</param>
    /// <param name="index">Index du champ dans la cible (temporaire ou dÃ©finitif) Ã  calculer</param>
    /// <param name="champ">champ associÃ©</param>
    public TagChamp(int id, EnumChamp type, int index, IChampSQL champ)
    {
        _id = id;
        _enumChamp = type;
        // The index is stored without any range check; callers must supply a position that is
        // valid in the target.
        _index = index;
        _champ= champ;
    }

    /// <inheritdoc />
    public int Id
    {
        get
        {
            return _id;
        }
    }

    /// <inheritdoc />
    public EnumChamp Type
    {
        get
        {
            return _enumChamp;
        }
    }

    /// <inheritdoc />
    public int Index
    {
        get { return _index; }
    }

    /// <summary>
    /// Champ
    /// </summary>
    public IChampSQL Champ
    {
        get
        {
            return _champ;
        }
    }
}
