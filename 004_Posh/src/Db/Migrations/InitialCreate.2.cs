/*
 * Rolls the schema back by dropping thirteen tables through EF Core's migration builder when this
 * migration is reverted. Each DropTable call queues one operation, and the operations run in the
 * order listed.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Posh.Db.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table removes all of its rows as well, and nothing here copies the data
            // out first.
            migrationBuilder.DropTable(
                name: "FastTurn_Progress");

            migrationBuilder.DropTable(
                name: "POF_Hide_Orders_With_Code");

            migrationBuilder.DropTable(
                name: "Table_Sync");

            // Names that start with vw are still removed with DropTable, so they are dropped as
            // tables, not as views.
            migrationBuilder.DropTable(
                name: "vwDealerVehicles");

            migrationBuilder.DropTable(
                name: "vwInventory_Reframing_For_Grid");

            migrationBuilder.DropTable(
                name: "vwPosh_Anchor_Column");

            migrationBuilder.DropTable(
                name: "vwPosh_CustomColors");

            migrationBuilder.DropTable(
                name: "vwPosh_FastTurn_Detail");

            migrationBuilder.DropTable(
                name: "vwPosh_FastTurn_Family_Total");

            migrationBuilder.DropTable(
                name: "vwPosh_Rules");

            migrationBuilder.DropTable(
                name: "vwPosh_Vin_Detail");

            migrationBuilder.DropTable(
                name: "vwPosh_Wbdo_Translation");

            // This is the last drop; once it runs, none of the thirteen tables named in this
            // method remain.
            migrationBuilder.DropTable(
                name: "Wbdo_Translation_Rules");
        }
    }
}
