/*
 * Records the model that EF Core compares against when it scaffolds a new migration. BuildModel
 * adds nothing, so the recorded model has no entity types and the next comparison starts from an
 * empty model.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Numerics;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace MyMigrationDbSqlite.Migrations
{
    [DbContext(typeof(MyMigrationContext))]
    partial class MyMigrationContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
        }
    }
}
