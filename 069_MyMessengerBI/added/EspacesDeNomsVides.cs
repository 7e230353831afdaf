// Namespaces that 069's files import and that no part fills (nothing is read from them).
namespace MyKernel.BI.BI.MotCleTranslate { }
