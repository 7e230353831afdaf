using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>Gives the engine's SqlParser.Normalize the driver's normalizer (Normalizer over NormalizationPipeline) when the assembly loads.</summary>
    internal static class NormalizerInstaller
    {
        [ModuleInitializer]
        internal static void Install()
        {
            SqlParser.Normalizer = (options, statement, metadata) =>
            {
                Normalizer normalizer = new Normalizer();
                normalizer.Normalize(options, statement, metadata);
                return normalizer.GetError();
            };
        }
    }
}
