namespace MyKernel.BI.BI.MyEnum
{
    // Try to avoid "Aucun" like value which mean... the field does not exist, use null instead (ex:EnumAgregation so if null we do not display anything) 
    public enum EnumAgregation
    {
        /// <summary>
        /// Aucune is 0, so it is the value that a default-initialised field takes.
        /// </summary>
        Aucune,
        Somme,
        Moyenne,
        Maximum,
        Minimum,
        NombreDe,
        NombreDeSansDoublon,     
        /// <summary>
        /// Defaut resolves to Somme for Decimal fields and to NombreDe for the other types.
        /// </summary>
        Defaut, // = "Somme" if Type = Decimal, "NombreDe" else
        Indicateur, // pour ne pas avoir de Somme automatique sur les indicateurs dans les Aggrege.
        Synthese,
        AUCUN,
        Hasard,
        MoyInterv,
        NbNoNulls,
        Personnalisee,
        Sum,
        sourceSeule,
        sourceSeulePresenceRegroupement,
        // the aggregations that 066's AgregationVMHelper offers for a field
        AutoMatique,
        Count,
        CountDistinct,
        Cumul,
        CumulWaterfallGagnant,
        CumulWaterfallPerdant,
        Cumule,
        Dernier,
        Hierarchique,
        Liste,
        ListeDistinct,
        Mediane,
        Minimal,
        Nevermore,
        None,
        Premier,
        Sequence,
        Solde,
        Standard,
        Variance,
        VarianceFormule,
        VariationEnPourcentage,
        // one value per record, read by the multi-query generation (no row limit)
        AgregationEnregistrement,
        // the sum of the distinct values, offered by the field properties of MyData's model editor
        SommeDistinct
    }
}
