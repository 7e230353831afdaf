// Les tests de MyKernel.BI construisent la persistance zip par son constructeur interne (FabriquePersistanceMySystem,
// qui la choisit, nomme aussi la persistance dossier, hors de la construction).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyKernel.BI.Tests")]
