using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// La structure d'un fichier XML ou JSON (lu par un web service).
    /// </summary>
    public sealed class StructureXMLJson : StructureFichierBase
    {
        internal override bool SupportsSharing() => true;

        internal override bool IsSameSettings(StructureFichierBase obj) => obj is StructureXMLJson;

        public override ICopyable CreerInstance() => new StructureXMLJson();

        public override string Cle => nameof(StructureXMLJson);
    }
}
