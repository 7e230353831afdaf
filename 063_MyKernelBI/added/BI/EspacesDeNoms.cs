// Namespaces that 063's files import and that hold no type of theirs.
namespace MyKernel.FW.Classe { }
