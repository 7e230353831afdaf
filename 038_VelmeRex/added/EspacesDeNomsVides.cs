// Namespaces that the Center API client imports and uses nothing from.
namespace MyKernel.BI.DTO { }
namespace ModellBD { }
namespace MyCore.BI { }
