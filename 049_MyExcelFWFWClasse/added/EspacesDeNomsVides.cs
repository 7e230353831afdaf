// Namespaces that files of 049 import but that no part of the snapshot fills, and from which those files use no type:
// declared empty so that their using directives resolve (no type is added to them here).
namespace MyCore.FW.Data { }
namespace MyCore.FW.Static { }
namespace MyException.FW.Processor { }
namespace MyException.FW.Processor.Generator { }
namespace MyException.FW.FW.Classe { }
namespace MyFile.Data.SdkMyFile.Helper { }
namespace MyTableur.FW.FW.Enum { }
namespace MyTableur.FW.FW.ObjetCommun { }
namespace MyTableur.FW.FW.ObjetTechnique { }
namespace MyTableur.FW.Predicate { }
namespace MyExcel.FW.Win.FW.Helper { }
namespace MyExcel.FW.FW.Helper { }
