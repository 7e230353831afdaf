internal sealed partial class CacheModelSnapshot : Microsoft.EntityFrameworkCore.Infrastructure.ModelSnapshot {
    public CacheModelSnapshot() {
    }

    /// <summary>
    /// EF Core calls this when the snapshot's Model is first read, rebuilding the last migrated
    /// model so that new migrations can be diffed against it.
    /// </summary>
    protected override void BuildModel(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder) {
        // Model-wide annotation whose name and value both come from resource string lookups.
        modelBuilder.HasAnnotation(ResourceStrings.agc(1156376326), (object) ResourceStrings.agc(1156376443));
        // First pass: twelve entity types are configured by name, each through its own
        // configuration method.
        modelBuilder.Entity(ResourceStrings.agc(1156374601), ConfigureEntity1);
        modelBuilder.Entity(ResourceStrings.agc(1156375723), ConfigureEntity2);
        modelBuilder.Entity(ResourceStrings.agc(1156376404), ConfigureEntity3);
        modelBuilder.Entity(ResourceStrings.agc(1156375542), ConfigureEntity4);
        modelBuilder.Entity(ResourceStrings.agc(1156376232), ConfigureEntity5);
        modelBuilder.Entity(ResourceStrings.agc(1156375907), ConfigureEntity6);
        modelBuilder.Entity(ResourceStrings.agc(1156376288), ConfigureEntity7);
        modelBuilder.Entity(ResourceStrings.agc(1156376118), ConfigureEntity8);
        modelBuilder.Entity(ResourceStrings.agc(1156376177), ConfigureEntity9);
        modelBuilder.Entity(ResourceStrings.agc(1156376135), ConfigureEntity10);
        modelBuilder.Entity(ResourceStrings.agc(1156375765), ConfigureEntity11);
        modelBuilder.Entity(ResourceStrings.agc(1156374933), ConfigureEntity12);
        // Second pass: ten of the earlier name arguments are passed again in the same order. EF
        // Core's Entity(string, Action) reuses an entity already in the model, so given the same
        // names these actions extend entities defined above and must run after them.
        modelBuilder.Entity(ResourceStrings.agc(1156374601), ConfigureEntity13);
        modelBuilder.Entity(ResourceStrings.agc(1156376404), ConfigureEntity14);
        modelBuilder.Entity(ResourceStrings.agc(1156375542), ConfigureEntity15);
        modelBuilder.Entity(ResourceStrings.agc(1156376232), ConfigureEntity16);
        modelBuilder.Entity(ResourceStrings.agc(1156375907), ConfigureEntity17);
        modelBuilder.Entity(ResourceStrings.agc(1156376288), ConfigureEntity18);
        modelBuilder.Entity(ResourceStrings.agc(1156376177), ConfigureEntity19);
        modelBuilder.Entity(ResourceStrings.agc(1156376135), ConfigureEntity20);
        modelBuilder.Entity(ResourceStrings.agc(1156375765), ConfigureEntity21);
        modelBuilder.Entity(ResourceStrings.agc(1156374933), ConfigureEntity22);
    }
}
