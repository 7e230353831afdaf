using MyMigrationDbSqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace MyMigrationDbSqlite.Migrations
{
    [DbContext(typeof(MyMigrationContext))]
    [Migration("20211110171415_Version42Inside")]
    partial class Version42Inside
    {
    }
}
