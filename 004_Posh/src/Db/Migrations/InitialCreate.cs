/*
 * Builds the initial SQLite schema for PoshDbContext. When EF Core applies this migration it runs
 * Up, which creates thirteen tables and then three non-unique indexes over them. Columns use
 * SQLite storage types: TEXT for strings, DateTime and decimal values, and INTEGER for whole
 * numbers and booleans. The Sqlite:Autoincrement annotation marks the one generated key. Only four
 * tables get a primary key; the others declare no key or unique constraint, so the schema accepts
 * duplicate rows in them. The indexes come last because each one names a table created earlier in
 * the same Up call.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Posh.Data;

namespace Posh.Db.Migrations
{
    [DbContext(typeof(PoshDbContext))]
    [Migration("20240708213605_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// EF Core runs Up only when the database's migration history does not yet hold this
        /// migration's ID, and then records that ID. Editing this body therefore changes nothing in
        /// databases that have already applied it. Steps run in the order written, so a CreateIndex
        /// moved above the CreateTable of its table would fail because the table would not exist
        /// yet.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Stores one Field/Value pair per row against a vehicle identified by VehNumber, VIN
            // and FKDealer. Field and Value may be null, but an insert that omits any of the three
            // identifying columns fails SQLite's NOT NULL check. No key or unique constraint is
            // declared, so two rows with the same vehicle and Field can both be stored.
            migrationBuilder.CreateTable(
                name: "FastTurn_Progress",
                columns: (ColumnsBuilder table) => new
                {
                    VehNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    VIN = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    FKDealer = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    Field = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    Value = table.Column<string>(
                        type: "TEXT",
                        nullable: true)
                });

            // Both columns are required text, and with no key the same Column_Name and
            // Value_From_List pair can be inserted more than once.
            migrationBuilder.CreateTable(
                name: "POF_Hide_Orders_With_Code",
                columns: (ColumnsBuilder table) => new
                {
                    Column_Name = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Value_From_List = table.Column<string>(
                        type: "TEXT",
                        nullable: false)
                });

            // This is the only table whose key is generated. ID is an INTEGER primary key with
            // Sqlite:Autoincrement, so SQLite gives each new row an ID larger than any used before
            // and never reuses the IDs of deleted rows. LastDateSent is a required DateTime kept
            // as TEXT, while LastDealerSent and AppStamp may be null.
            migrationBuilder.CreateTable(
                name: "Table_Sync",
                columns: (ColumnsBuilder table) => new
                {
                    ID = table.Column<int>(
                        type: "INTEGER",
                        nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TableName = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    LastDateSent = table.Column<DateTime>(
                        type: "TEXT",
                        nullable: false),
                    LastDealerSent = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    AppStamp = table.Column<string>(
                        type: "TEXT",
                        nullable: true)
                },
                constraints: table =>
                {
                    // Making the INTEGER ID the key lets SQLite use it as the row id. With
                    // autoincrement, inserts without an ID get 1, 2 and 3; if row 3 is then
                    // deleted, the next insert still gets 4, not 3.
                    table.PrimaryKey("PK_Table_Sync", x => x.ID);
                });

            // Despite the vw prefix, this is created as an ordinary table, so rows reach it only
            // through inserts like any other table. Every column is required. Enabled, Eval and
            // Ordered are bools stored in INTEGER columns as 0 or 1. With no key, the same
            // VehNumber and FKDealer pair may appear in several rows.
            migrationBuilder.CreateTable(
                name: "vwDealerVehicles",
                columns: (ColumnsBuilder table) => new
                {
                    VehNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    FKDealer = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    VIN = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Enabled = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    Vendor = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    CodeNbr = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Code2 = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Vehicle = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    Eval = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    HideInBI = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Ordered = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    OrdNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    OrdLine = table.Column<string>(
                        type: "TEXT",
                        nullable: false)
                });

            // This is another plain table with no key. All nine columns are required, and all
            // except the INTEGER DealerID are text, so every insert must supply each of them,
            // including RowToExclude and ColumnToExclude. Sequence is TEXT, so ordering by it in
            // SQL compares characters: '10' sorts before '9'.
            migrationBuilder.CreateTable(
                name: "vwInventory_Reframing_For_Grid",
                columns: (ColumnsBuilder table) => new
                {
                    VIN = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    RowToExclude = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    ColumnToExclude = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    DealerID = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    TagNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Sequence = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    ColorCode = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    VehicleNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    DisplayName = table.Column<string>(
                        type: "TEXT",
                        nullable: false)
                });

            // FKDealer maps to a .NET short and DealerName to a byte, both stored in INTEGER
            // columns. SQLite can hold any 64-bit integer there, but only -32768 to 32767 and 0 to
            // 255, respectively, fit the mapped properties. ReasonDisabledLong is the only
            // nullable column. Vehicle is a required string and gets the single-column index
            // created at the end of Up.
            migrationBuilder.CreateTable(
                name: "vwPosh_Anchor_Column",
                columns: (ColumnsBuilder table) => new
                {
                    FKDealer = table.Column<short>(
                        type: "INTEGER",
                        nullable: false),
                    Enabled = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    VehSelect = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Vehicle = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    DealerName = table.Column<byte>(
                        type: "INTEGER",
                        nullable: false),
                    ReasonDisabled = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    ReasonDisabledLong = table.Column<string>(
                        type: "TEXT",
                        nullable: true)
                });

            // A single-column table holding color codes as required text.
            migrationBuilder.CreateTable(
                name: "vwPosh_CustomColors",
                columns: (ColumnsBuilder table) => new
                {
                    ColorCode = table.Column<string>(
                        type: "TEXT",
                        nullable: false)
                },
                constraints: table =>
                {
                    // Making ColorCode the key gives it a uniqueness guarantee, so inserting a
                    // code that is already present fails with a constraint error instead of adding
                    // a second row.
                    table.PrimaryKey("PK_vwPosh_CustomColors", x => x.ColorCode);
                });

            // This table uses a block-bodied lambda: the first nine column builders are held in
            // locals, then placed together with the inline ones into the returned anonymous
            // object. EF Core takes column names from that object's property names and column
            // order from their order, not from the local variable names.
            migrationBuilder.CreateTable(
                name: "vwPosh_FastTurn_Detail",
                columns: (ColumnsBuilder table) =>
                {
                    // DealerID is required TEXT here, while the other tables keep dealer ids in
                    // INTEGER columns. It is also the leading column of the composite index
                    // created at the end of Up.
                    var dealerId = table.Column<string>(
                        type: "TEXT",
                        nullable: false);
                    // VIN is required but is not the key; this table is keyed by HashKey, so the
                    // same VIN may appear in several rows.
                    var vin = table.Column<string>(
                        type: "TEXT",
                        nullable: false);
                    // VehicleNumber may be null, as may many of the columns built after it, so
                    // readers of these rows have to allow for missing values.
                    var vehicleNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: true);
                    // VehicleName is the second column of the (DealerID, VehicleName) index.
                    // SQLite indexes NULLs as well, so rows with no name are still reached through
                    // a lookup on DealerID.
                    var vehicleName = table.Column<string>(
                        type: "TEXT",
                        nullable: true);
                    var tagNumber = table.Column<string>(
                        type: "TEXT",
                        nullable: true);
                    var code = table.Column<string>(
                        type: "TEXT",
                        nullable: true);
                    var field = table.Column<string>(
                        type: "TEXT",
                        nullable: true);
                    // Warranty maps to a .NET byte, so only 0 to 255 fit. Unlike most columns
                    // around it, it is required.
                    var warranty = table.Column<byte>(
                        type: "INTEGER",
                        nullable: false);
                    // DisplayName is the last column held in a local. Every column after it is
                    // built inline in the returned object, which produces the same kind of column.
                    var displayName = table.Column<string>(
                        type: "TEXT",
                        nullable: true);
                    // The locals are only renamed here; for example, the local dealerId becomes
                    // the column DealerID. The Date and User columns below mix INTEGER, TEXT and
                    // decimal-as-TEXT store types with differing nullability, so check each mapped
                    // type before writing one. Decimal columns such as StartUser and AttentionFlag
                    // keep their exact digits as TEXT, but SQL ordering on them is textual.
                    return new
                    {
                        DealerID = dealerId,
                        VIN = vin,
                        VehicleNumber = vehicleNumber,
                        VehicleName = vehicleName,
                        TagNumber = tagNumber,
                        Code = code,
                        Field = field,
                        Warranty = warranty,
                        DisplayName = displayName,
                        Pending = table.Column<string>(
                            type: "TEXT",
                            nullable: false),
                        ExpectedNextRoom = table.Column<int>(
                            type: "INTEGER",
                            nullable: false),
                        AssemblyDate = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        CompleteDate = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        CompleteUser = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        StartDate = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        StartUser = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        PauseDate = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        PauseUser = table.Column<string>(
                            type: "TEXT",
                            nullable: false),
                        ResumeDate = table.Column<string>(
                            type: "TEXT",
                            nullable: false),
                        ResumeUser = table.Column<int>(
                            type: "INTEGER",
                            nullable: false),
                        HoldDate = table.Column<string>(
                            type: "TEXT",
                            nullable: false),
                        HoldUser = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        ActiveHoldUser = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        StampDateTime = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        AssemblyUser = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        TagColorCode = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        IsHandWrittenTag = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        WarrantyClaimNumber = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        KeyNumbers = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        ReconditionReason = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        WarrantyCodeDescription = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        AttentionFlag = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        WarrantyClaimCodes = table.Column<string>(
                            type: "TEXT",
                            nullable: false),
                        WarrantyClaimVendors = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        WarrantyClaimStatus = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        PlantCode = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        RepairPlaceCode = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        DSIShippingDate = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        CarrierCode = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        TrackingNumber = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        Weight = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        PrimaryLaborPayCode = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        PrimaryLaborOpCode = table.Column<int>(
                            type: "INTEGER",
                            nullable: true),
                        PrimaryCodeDescription = table.Column<string>(
                            type: "TEXT",
                            nullable: true),
                        SecondaryCodeDescription = table.Column<decimal>(
                            type: "TEXT",
                            nullable: true),
                        HashKey = table.Column<string>(
                            type: "TEXT",
                            nullable: false),
                        Notes = table.Column<string>(
                            type: "TEXT",
                            nullable: true)
                    };
                },
                constraints: table =>
                {
                    // HashKey is the key, so each row needs a distinct value. It is declared
                    // non-nullable above, which matters because SQLite otherwise lets a primary
                    // key column of non-INTEGER type hold NULL.
                    table.PrimaryKey("PK_vwPosh_FastTurn_Detail", x => x.HashKey);
                });

            // Format_As_Dollars and Format_As_Percentage are required INTEGER columns mapped to
            // int, not bool, so any whole number can be stored in them, not only 0 and 1.
            // Sort_Order may be null, and in SQLite an ascending ORDER BY puts NULLs first. No key
            // is declared.
            migrationBuilder.CreateTable(
                name: "vwPosh_FastTurn_Family_Total",
                columns: (ColumnsBuilder table) => new
                {
                    Total_Group = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    Family = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Family_SubTotal_Label = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Format_As_Dollars = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    Construct = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    Format_As_Percentage = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    Sort_Order = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    Expected_Next_Room = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    Cost_Paid = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    Attention_Flag = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    Submitted = table.Column<int>(
                        type: "INTEGER",
                        nullable: true)
                });

            // Each row carries a required FKDealer and AppState number but has no key.
            // NumericMinValue, NumericMaxValue and NumericViolationValue are TEXT, so a range
            // check done in SQL compares characters, where '100' < '20' is true. DateMinValue and
            // DateMaxValue are required DateTime values in TEXT columns, so every row must carry
            // both bounds, while DateViolationValue is a nullable string.
            migrationBuilder.CreateTable(
                name: "vwPosh_Rules",
                columns: (ColumnsBuilder table) => new
                {
                    FKDealer = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    AppState = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    RuleName = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    RuleViolationLabel = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    HighlightType = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    HighlightField = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    ColorScheme = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    HighlightState = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    NumericMinValue = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    NumericMaxValue = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    Enabled = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    RuleViolationValue = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    DateViolationValue = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    StringViolationValue = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    ClaimEligible = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    WarrantyClaimCodeEligible = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    NumericViolationValue = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    DateMinValue = table.Column<DateTime>(
                        type: "TEXT",
                        nullable: false),
                    DateMaxValue = table.Column<DateTime>(
                        type: "TEXT",
                        nullable: false)
                });

            // This is the only table that sets maxLength on its strings, from 1 for Duplicate to
            // 800 for Detail_Note. SQLite does not enforce declared lengths, so a longer value is
            // stored as given unless application code checks it. Its DateTime columns use store
            // type date rather than TEXT, which SQLite's type-name rules give NUMERIC affinity. Of
            // those, BI_Entry_Date is the only required one.
            migrationBuilder.CreateTable(
                name: "vwPosh_Vin_Detail",
                columns: (ColumnsBuilder table) => new
                {
                    DealerID = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    VIN = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: false),
                    Duplicate = table.Column<string>(
                        type: "TEXT",
                        maxLength: 1,
                        nullable: true),
                    BI_Entry_Date = table.Column<DateTime>(
                        type: "date",
                        nullable: false),
                    BI_Entry_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: false),
                    Vehicle = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    OrigOrd = table.Column<string>(
                        type: "TEXT",
                        maxLength: 10,
                        nullable: false),
                    Source_Ord = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Source_Veh = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Description = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Delivery_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Tag_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Detail_Note_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Dealer_Contact = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Dealer_Contact_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Salesperson = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Salesperson_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    CF_Block_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Tag_Job = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Tag_Job_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    LMR_Tech = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    LMR_Review_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Shuttle_Driver = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Rework_Instruction_ID = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    Claim = table.Column<int>(
                        type: "INTEGER",
                        nullable: true),
                    Staging_Loc_Date = table.Column<DateTime>(
                        type: "date",
                        nullable: true),
                    Last_Move_Date = table.Column<DateTime>(
                        type: "date",
                        nullable: true),
                    MarIns_Certificate_Date = table.Column<DateTime>(
                        type: "date",
                        nullable: true),
                    POA_Date = table.Column<DateTime>(
                        type: "date",
                        nullable: true),
                    DPC_Date = table.Column<DateTime>(
                        type: "date",
                        nullable: true),
                    FirstCallCode = table.Column<string>(
                        type: "TEXT",
                        maxLength: 10,
                        nullable: true),
                    Color = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    CF_BlockColor = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Negative_Action = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Negative_Action_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Photo_Label = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Location = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Carrier = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Carrier_User = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    BOL = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Warranties = table.Column<string>(
                        type: "TEXT",
                        maxLength: 50,
                        nullable: true),
                    Detail_Note = table.Column<string>(
                        type: "TEXT",
                        maxLength: 800,
                        nullable: true)
                },
                constraints: table =>
                {
                    // VIN alone is the key, so each VIN can appear only once in this table even
                    // though DealerID is also stored. A second row with the same VIN under another
                    // dealer fails the uniqueness check.
                    table.PrimaryKey("PK_vwPosh_Vin_Detail", x => x.VIN);
                });

            // Shares most column names with Wbdo_Translation_Rules below, but not their rules.
            // Here WarrantyClaim and UseWbdo are nullable bools and PlantCode is a nullable byte
            // limited to 0 to 255. The rules table makes those bools required and keeps PlantCode
            // as required TEXT. This table has no FKDealer, Enabled or key, but it adds
            // ReConditionEnd, ReConditionEndUser and Description.
            migrationBuilder.CreateTable(
                name: "vwPosh_Wbdo_Translation",
                columns: (ColumnsBuilder table) => new
                {
                    RWCodePrefix = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    RWCodeSuffix = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    rReCond = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    InternalRWCode = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    ReConditionEnd = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    ReConditionEndUser = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    TakeRate = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    Description = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    WarrantyClaim = table.Column<bool>(
                        type: "INTEGER",
                        nullable: true),
                    UseWbdo = table.Column<bool>(
                        type: "INTEGER",
                        nullable: true),
                    WbdoLaborCode = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    WbdoVendorCode = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    PlantCode = table.Column<byte>(
                        type: "INTEGER",
                        nullable: true)
                });

            // FKDealer, InternalRWCode, PlantCode, WarrantyClaim, UseWbdo, rReCond and Enabled are
            // required, so an insert must supply each of them. VendorCode, LaborCode,
            // RWCodePrefix, RWCodeSuffix and TakeRate may be null. With no key or unique
            // constraint, two rows for the same dealer and InternalRWCode can coexist.
            migrationBuilder.CreateTable(
                name: "Wbdo_Translation_Rules",
                columns: (ColumnsBuilder table) => new
                {
                    FKDealer = table.Column<int>(
                        type: "INTEGER",
                        nullable: false),
                    InternalRWCode = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    PlantCode = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    VendorCode = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    LaborCode = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    RWCodePrefix = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    RWCodeSuffix = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    WarrantyClaim = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    UseWbdo = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false),
                    TakeRate = table.Column<string>(
                        type: "TEXT",
                        nullable: true),
                    rReCond = table.Column<string>(
                        type: "TEXT",
                        nullable: false),
                    Enabled = table.Column<bool>(
                        type: "INTEGER",
                        nullable: false)
                });

            // A non-unique index on the Vehicle text column, so queries filtering by Vehicle can
            // seek instead of scanning the whole table. Duplicate Vehicle values remain allowed.
            migrationBuilder.CreateIndex(
                name: "IX_vwPosh_Anchor_Column_Vehicle",
                table: "vwPosh_Anchor_Column",
                column: "Vehicle");

            // A composite index ordered DealerID, then VehicleName. A query filtering on DealerID
            // alone, or on both columns, can use it. A query filtering only on VehicleName cannot
            // seek through it, because VehicleName is not the leading column.
            migrationBuilder.CreateIndex(
                name: "IX_vwPosh_FastTurn_Detail_DealerID_VehicleName",
                table: "vwPosh_FastTurn_Detail",
                columns: new[] { "DealerID", "VehicleName" });

            // The same leading-column rule applies, with DealerID first and Vehicle second. The
            // index is non-unique, so many rows may share a dealer and vehicle; uniqueness in this
            // table comes only from the VIN key.
            migrationBuilder.CreateIndex(
                name: "IX_vwPosh_Vin_Detail_DealerID_Vehicle",
                table: "vwPosh_Vin_Detail",
                columns: new[] { "DealerID", "Vehicle" });
        }
    }
}
