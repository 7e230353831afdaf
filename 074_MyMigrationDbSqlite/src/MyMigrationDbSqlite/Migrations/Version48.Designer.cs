using MyMigrationDbSqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace MyMigrationDbSqlite.Migrations
{
    [DbContext(typeof(MyMigrationContext))]
    [Migration("20220224183557_Version48")]
    partial class Version48
    {
    }
}
