/*
 * One node of a tree of ETL models, holding the model, its child nodes and a checked flag that can
 * change after construction.
 */
using System.Diagnostics;
using MyKernel.BI.BI.Interface;

namespace MyETL.Engine.Moteur;

/// <summary>
/// The debugger shows the checked state, the model name and the child count.
/// </summary>
[DebuggerDisplay("Coché : {IsCoched}, ModeleETL : {ModeleETL.Nom}, Enfants : {ModelesEnfant.Count}")]
public sealed class ArbreModele
{
    private readonly IModeleETL modeleETL;
    private readonly List<ArbreModele> modelesEnfant;
    private bool isCoched;

    internal ArbreModele( IModeleETL modeleETL, List<ArbreModele> modelesEnfant, bool isCoched )
    {
        this.modeleETL = modeleETL;
        // The list is stored and returned by reference, so changes made through ModelesEnfant
        // change this node's children.
        this.modelesEnfant = modelesEnfant;
        this.isCoched = isCoched;
    }

    public IModeleETL ModeleETL => modeleETL;
    public List<ArbreModele> ModelesEnfant => modelesEnfant;

    public bool IsCoched
    {
        get => isCoched;
        set => isCoched = value;
    }
}
