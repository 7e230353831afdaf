namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// D'où vient un modèle : du projet lui-même ou d'une extension.
    /// </summary>
    public enum EnumOrigineModele
    {
        Local,
        Extension
    }
}
