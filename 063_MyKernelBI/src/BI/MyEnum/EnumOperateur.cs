namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// The members follow the same order as the relational operators at the start of EnumFormule.
    /// </summary>
    public enum EnumOperateur
    {
        EgalA,
        DifferentDe,
        SuperieurStrictA,
        SuperieurEgalA,
        InferieurStrictA,
        InferieurEgalA,
        ComprisEntre,
        NonComprisEntre,
        CommencePar,
        NeCommencePasPar,
        Contient,
        NeContientPas,
        FinitPar,
        NeFinitPasPar,
        EstRenseigne, 
        NEstPasRenseigne, // c'est pour des filtres qui sont NullZéroVide mais pas possible en SQLSimple sans jointure car le filtre est orienté sur des tables "filles"
        Aucun
    }
}
