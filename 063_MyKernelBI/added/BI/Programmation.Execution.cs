namespace MyKernel.BI.BI.Classe;

// Called by the server's scheduler (082 ProgrammationScheduler).
public sealed partial class Programmation
{
    /// <summary>A running planning is found by its name or by its identifier.</summary>
    public bool IsEquivalent(string nomOuIdentifiant) => Nom == nomOuIdentifiant || Identifiant == nomOuIdentifiant;
}

public partial class Modele
{
    /// <summary>The row counts of the last ETL run start again from zero before a scheduled step.</summary>
    public void ReinitialiserEtat()
    {
        DetailsDernierETL.NbLigneAjouted = 0;
        DetailsDernierETL.NbLigneModified = 0;
        DetailsDernierETL.NbLigneSupprimed = 0;
    }
}
