// Namespaces that files of 019 import but that no part of the snapshot fills, and from which those files use no type:
// declared empty so that their using directives resolve (no type is added to them here).
namespace MyOffice.FW.FW.Interface { }
