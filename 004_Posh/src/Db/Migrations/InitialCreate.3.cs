/*
 * An Entity Framework Core migration for the SQLite database behind PoshDbContext: Up creates four
 * tables and Down drops them again. The TEXT and INTEGER store types and the Sqlite:Autoincrement
 * annotation target SQLite. Up times each table with one Stopwatch, times the whole method with
 * another, and logs both through Serilog. The tables have no foreign keys between them, so their
 * creation and drop order sets no constraints.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Posh.Data;
using Serilog;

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
            // swOuter runs across all of Up, while swInner is restarted after each table to give a
            // per-table figure. CreateTable only records an operation on the MigrationBuilder, and
            // EF executes the SQL after Up returns. So these times measure building the operation
            // list, not the database work.
            var swOuter = System.Diagnostics.Stopwatch.StartNew(); 
            var swInner = System.Diagnostics.Stopwatch.StartNew(); 
            // One row per dealer and vehicle pair. Every other column is nullable, and the
            // DateTime value LastUpdated is stored as TEXT, as SQLite has no date type.
            migrationBuilder.CreateTable(
                name: "FastTurn_Progress",
                columns: table => new
                {
                    DealerCode = table.Column<string>(type: "TEXT", nullable: false),
                    VehicleName = table.Column<string>(type: "TEXT", nullable: false),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    Percentage = table.Column<int>(type: "INTEGER", nullable: true),
                    UpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    LastUpdated = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Col = table.Column<int>(type: "INTEGER", nullable: true),
                    Row = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Because the key is composite, inserting a second row with the same
                    // DealerCode and VehicleName fails with a constraint error.
                    table.PrimaryKey("PK_FastTurn_Progress", x => new { x.DealerCode, x.VehicleName });
                });
                                // The elapsed time is read before the Restart below. Without that
                                // restart, each later figure would also include the time of the
                                // tables logged before it.
                                Log.Information($"Table: FastTurn_Progress, Time: {swInner.ElapsedMilliseconds}ms");
            swInner.Restart();

            // Both columns form the key, so the table holds a set of VehicleName and ConcepCode
            // pairs and rejects a duplicate pair.
            migrationBuilder.CreateTable(
                name: "POF_Hide_Orders_With_Code",
                columns: table => new
                {
                    VehicleName = table.Column<string>(type: "TEXT", nullable: false),
                    ConcepCode = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_POF_Hide_Orders_With_Code", x => new { x.VehicleName, x.ConcepCode });
                });
                                Log.Information($"Table: POF_Hide_Orders_With_Code, Time: {swInner.ElapsedMilliseconds}ms");
            swInner.Restart();

            // Request rows are keyed by an integer that SQLite assigns. The bool columns are
            // stored as INTEGER, and the non-nullable strings, such as DealerID, SAUsername and
            // SAChangedBy, must be supplied on every insert.
            migrationBuilder.CreateTable(
                name: "SalesAdvisor_Requests",
                columns: table => new
                {
                    SalesAdvisorRequestNo = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DealercodeVehiclenameUsername = table.Column<string>(type: "TEXT", nullable: false),
                    DealerID = table.Column<string>(type: "TEXT", nullable: false),
                    Dealercode = table.Column<string>(type: "TEXT", nullable: false),
                    Vehiclename = table.Column<string>(type: "TEXT", nullable: false),
                    SAUsername = table.Column<string>(type: "TEXT", nullable: false),
                    Completed = table.Column<string>(type: "TEXT", nullable: true),
                    DateCompleted = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    SAUsernameRequestedBy = table.Column<string>(type: "TEXT", nullable: false),
                    DateSARequested = table.Column<DateTime>(type: "TEXT", nullable: false),
                    RequestLetter = table.Column<bool>(type: "INTEGER", nullable: true),
                    FOC = table.Column<bool>(type: "INTEGER", nullable: true),
                    SAChangedBy = table.Column<string>(type: "TEXT", nullable: false),
                    FOCChangedBy = table.Column<string>(type: "TEXT", nullable: true),
                    TimeVINChangedBySets = table.Column<string>(type: "TEXT", nullable: false),
                    HideOrders = table.Column<bool>(type: "INTEGER", nullable: false),
                    HideOrdersUpdateBy = table.Column<string>(type: "TEXT", nullable: true),
                    Concepcode = table.Column<string>(type: "TEXT", nullable: true),
                    IsProcessing = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllocatedToPurchaseOrders = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllocatedToPurchaseOrdersUpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    DealerAllocationModel = table.Column<string>(type: "TEXT", nullable: true),
                    OrdersCloseAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FOCChangedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsDelayed = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemovedFromFastTurn = table.Column<bool>(type: "INTEGER", nullable: true),
                    RemovedFromFastTurnBy = table.Column<string>(type: "TEXT", nullable: true),
                    SAChangedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    HideOrdersUpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AllocatedToPurchaseOrdersUpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemovedFromFastTurnAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TimeBySetsVinComplete = table.Column<string>(type: "TEXT", nullable: true),
                    FastTurnGroupDidNotOpenAt = table.Column<string>(type: "TEXT", nullable: true),
                    FastTurnGroupOpenedAt = table.Column<string>(type: "TEXT", nullable: true),
                    FastTurnGroupShouldOpenAt = table.Column<string>(type: "TEXT", nullable: true),
                    ReminderNotificationSentAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // With Autoincrement on this single-column key, SQLite hands out
                    // ever-increasing numbers and does not reuse the number of a deleted row.
                    table.PrimaryKey("PK_SalesAdvisor_Requests", x => x.SalesAdvisorRequestNo);
                });
                                // This follows the same read-then-restart pattern, so the next
                                // figure starts from zero.
                                Log.Information($"Table: SalesAdvisor_Requests, Time: {swInner.ElapsedMilliseconds}ms");
            swInner.Restart();

            // The column names are given explicitly and differ from the property names DealerID
            // and Name, which EF maps onto those columns.
            migrationBuilder.CreateTable(
                name: "vwDealerVehicles",
                columns: table => new
                {
                    DealerID = table.Column<string>(name: "[Dealer ID]", type: "TEXT", nullable: true),
                    Name = table.Column<string>(name: "[Name]", type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The key refers to the properties, not the column names, so x.DealerID
                    // resolves to the column named in the definition above.
                    table.PrimaryKey("PK_vwDealerVehicles", x => new { x.DealerID, x.Name });
                });
// This is the last per-table figure, and the Restart after it has no later reading.
Log.Information($"Table: vwDealerVehicles, Time: {swInner.ElapsedMilliseconds}ms");
            swInner.Restart();

            // The outer total spans all four CreateTable calls plus the logging between them.
            Log.Information($"OUTER, Time: {swOuter.ElapsedMilliseconds}ms");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up by dropping the same four tables, and all rows in them are lost. They
            // are dropped in creation order rather than in reverse, which works because no table
            // references another.
            migrationBuilder.DropTable(
                name: "FastTurn_Progress");

            migrationBuilder.DropTable(
                name: "POF_Hide_Orders_With_Code");

            migrationBuilder.DropTable(
                name: "SalesAdvisor_Requests");

            migrationBuilder.DropTable(
                name: "vwDealerVehicles");
        }
    }
}
