// Namespaces that the files import and use nothing from.
namespace MyTranslation.Translation { }
