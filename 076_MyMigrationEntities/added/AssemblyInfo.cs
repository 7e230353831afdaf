// INavigable<> is internal: the licence server's own link rows (057, MyIdentity.Server.EntityFramework) implement it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MyIdentity.Server")]
