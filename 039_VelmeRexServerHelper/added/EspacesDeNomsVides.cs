// Namespaces that the part imports and that no part holds.
namespace MyKernel.BI.Enum { }
namespace MyKernel.BI.ProjetPageFW { }
namespace VelmeRex.Engine.Interface { }
namespace VelmeRex.Engine.Classe { }
