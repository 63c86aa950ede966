/*
 * An Entity Framework Core migration for PoshDbContext: Up creates the vwPosh_Rules table with
 * five non-null columns, and Down drops it again, so applying and then reverting leaves the schema
 * as it was before.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Posh.Data;

#nullable disable

namespace Posh.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PoshDbContext))]
    [Migration("20240708213605_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The ColumnOrder annotations fix the physical column positions 0 to 4 in the order
            // listed.
            migrationBuilder.CreateTable(
                name: "vwPosh_Rules",
                columns: table => new
                {
                    RulesRuleID = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Relational:ColumnOrder", 0),
                    DealerID = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Relational:ColumnOrder", 1),
                    VehicleName = table.Column<string>(type: "TEXT", nullable: false)
                        .Annotation("Relational:ColumnOrder", 2),
                    RunCondition = table.Column<string>(type: "TEXT", nullable: false)
                        .Annotation("Relational:ColumnOrder", 3),
                    Criteria = table.Column<string>(type: "TEXT", nullable: false)
                        .Annotation("Relational:ColumnOrder", 4)
                },
                constraints: table =>
                {
                    // The key spans all five columns, so rows may share RulesRuleID and DealerID
                    // as long as any other column differs. Only exact duplicates across all five
                    // are rejected.
                    table.PrimaryKey("PK_vwPosh_Rules", x => new { x.RulesRuleID, x.DealerID, x.VehicleName, x.RunCondition, x.Criteria });
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also discards every row stored in it.
            migrationBuilder.DropTable(
                name: "vwPosh_Rules");
        }
    }
}
