// Written 2026-12-14 (odata12r): the engine's statement normalizer as 089 gives it (087's NormalizerInstaller installs its
// Normalizer over NormalizationPipeline). 089's statements reach it through SqlParser.Normalize (StatementBase.NormalizeParser,
// NormalizeWith, Pdn); 089 holds no NormalizationPipeline, so a statement asked no normalization (the default options,
// DEFAULT_NORMALIZATIONS, e.g. the sys_tables query of GetSchema) stays as it is, and an asked one is refused by name.
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class NormalizerInstaller {
        [ModuleInitializer]
        internal static void Install() {
            SqlParser.Normalizer ??= (options, statement, metadata) => {
                foreach (NormalizationOptions option in Enum.GetValues(typeof(NormalizationOptions))) {
                    if (options.Has(option)) {
                        return new NotSupportedException("The OData data provider holds no " + option + " normalization.");
                    }
                }
                return null;
            };
        }
    }
}
