namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// The values are set explicitly, so they stay the same if the members are reordered.
    /// </summary>
    public enum EnumActionDeMiseAJour
    {
        Ajout = 0,
        Suppression = 1,
        Modification = 2,
        // a field's source changed, its type conversion formula with it
        CONVERTION_FORMULE_CHAMP_RAPIDE = 3,
        // a field's value changed: the models that read it are updated
        MiseAJourModelesImpactes = 4,
        // a field's transformation removed with the field
        EnleverTransformation = 5
    }
}
