// The report engine (031) reads the kernel's shared blank filter, Filtre.FiltrePourGetByIdentifiant, declared internal
// in src/BI/Classe/Filtre.k-bi.cs, to name the filters it makes (MaitreDetail's BuildUniqueFilterName).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyBuilder.Engine.Moteur")]
