/*
 * Part of the initial migration's Up step, creating the vwPosh_Wbdo_Translation table whose rows
 * pair an integer VehicleKey with a text WersCode.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Posh.Data;
using Posh.Shared.Posh.Models;
using Posh.Shared.Shared.Extensions;

namespace Posh.Db.Migrations
{
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are non-nullable, as they make up the primary key below.
            migrationBuilder.CreateTable(
                name: "vwPosh_Wbdo_Translation",
                columns: table => new
                {
                    VehicleKey = table.Column<int>(type: "INTEGER", nullable: false),
                    WersCode = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key: one VehicleKey may have many WersCode values and the reverse,
                    // but each pair appears once, so inserting a duplicate pair fails.
                    table.PrimaryKey("PK_vwPosh_Wbdo_Translation", x => new { x.VehicleKey, x.WersCode });
                });
        }
    }
}
