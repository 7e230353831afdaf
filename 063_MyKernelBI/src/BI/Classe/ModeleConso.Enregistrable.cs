using GalroVik.FW;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Xml.Serialization;

namespace MyKernel.BI.BI.Classe;

///<summary>
///Représente un modèle de données de type <see cref="EnumTypeModele.Conso"/>
///</summary>
[ClasseAutomatized(Cle = "ConsoModel")]
public sealed class ModeleConso : Modele, ICopyable, IEnregistrable
{
    #region Constructeurs

    /// <summary>
    /// Parameterless constructor used by CreerInstance, so a copy starts empty and gets its state
    /// from Copy.
    /// </summary>
    private ModeleConso() { }

    public ModeleConso(string nom, Dossier parent, bool isBuilderAndCo) : base(nom, parent, isBuilderAndCo)
    {
        // A consolidation model loads through the ETL by default, unlike file models built for
        // BuilderAndCo, which start without loading.
        ChargementETL = EnumChargementETL.AvecETL;
    }

    #endregion
    #region Modele

    ///<inheritdoc/>
    public override EnumTypeModele GetTypeModele()
    {
        return EnumTypeModele.Conso;
    }

    /// <inheritdoc/>
    public override bool IsCocheModeleSourceAutomatique
    {
        get { return false; }
    }

    /// <summary>
    /// Renvoi True si la table relève d'une requêteDW  -> Chargement avec ETL
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public bool IsRequeterDW(TableDW table)
    {
        // A table with no source model is treated as a warehouse query, so it always goes through
        // the ETL.
        if (table.ModeleSource == null) return true;
        return table.ModeleSource.ChargementETL == EnumChargementETL.AvecETL;
    }

    public override bool IsAutoriserCalculSQL(EnumTypeExecution execution)
    {
        // SQL calculation is allowed only when running a report.
        return execution == EnumTypeExecution.Report;
    }
    #endregion

    #region ICopyable

    /// <summary>
    ///Renvoi une instance de ModeleConso 
    /// </summary>
    /// <returns></returns>
    public override ICopyable CreerInstance()
    {
        ModeleConso modele = new ModeleConso();
        return modele;
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
    }

    #endregion

    #region ICleable

    /// <inheritdoc/>
    public override string Cle => "ConsoModel";

    #endregion
}
