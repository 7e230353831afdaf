namespace MyMigrationDbSqlite
{
    // The name each store goes under in the migration program: its kind (073's StoreKind).
    public partial class SerialContext
    {
        private protected override string GetMigrationName() => nameof(StoreKind.Serial);
    }

    public sealed partial class EmbeddedContext
    {
        private protected override string GetMigrationName() => nameof(StoreKind.Embedded);
    }

    public sealed partial class UserProjectContext
    {
        private protected override string GetMigrationName() => nameof(StoreKind.UserProject);
    }
}
