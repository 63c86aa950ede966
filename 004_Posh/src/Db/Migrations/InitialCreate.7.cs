/*
 * Defines an Entity Framework Core migration that creates the Wbdo_Translation_Rules table, with a
 * composite key made of HashId and VehicleName. Up issues a single CreateTable operation. Its
 * store types are only TEXT and INTEGER, so bool and int properties both land in INTEGER columns,
 * and DateTime values are held as TEXT. BuildTargetModel describes the model this migration leaves
 * behind, mapping the Wbdo_Rule entity to the same table and key. The attributes tie the class to
 * PoshDbContext and give it the identifier that is recorded in the migrations history once the
 * migration is applied.
 */
namespace Posh.Db.Migrations {
    using System;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
    using Posh.Data;
    
    /// <inheritdoc />
    [DbContext(typeof(PoshDbContext))]
    [Migration("20240708213605_InitialCreate")]
    public partial class InitialCreate : Migration {
        
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder) {
            // Every int, bool and DateTime column is created non-nullable and every string column
            // nullable. Rows must therefore carry the value-type fields, while any text field may
            // be left null.
            migrationBuilder.CreateTable(
                name: "Wbdo_Translation_Rules",
                columns: table => new {
                    HashId = table.Column<string>(type: "TEXT", nullable: false),
                    Rule_Name = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_OrderOfExecution = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_OutputType = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_OutputLocation = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_Method = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_Path = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_ContentType = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_Body = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_MustMatch = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rule_ResponseStatusCode = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_Transform = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_TransformType = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_TransformMatchBehavior = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_Output = table.Column<string>(type: "TEXT", nullable: true),
                    Rule_Multiple = table.Column<int>(type: "INTEGER", nullable: false),
                    Rule_SendOutputToHttpClient = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rule_StackRules = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rule_CorrelateOriginalRequest = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rule_RunIfOriginalRequestNotCorrelated = table.Column<bool>(type: "INTEGER", nullable: false),
                    BeforeMatch = table.Column<string>(type: "TEXT", nullable: true),
                    AfterMatch = table.Column<string>(type: "TEXT", nullable: true),
                    CarConfiguration = table.Column<string>(type: "TEXT", nullable: true),
                    DaoModelPoshDaoModelBaseId = table.Column<string>(type: "TEXT", nullable: true),
                    VehicleName = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table => {
                    // Because the key has two parts, two rows may share a HashId when their
                    // VehicleName differs. For example, one rule hash can be stored under two
                    // vehicle names. Inserting the same HashId and VehicleName pair a second time
                    // is rejected as a duplicate key.
                    table.PrimaryKey("PK_Wbdo_Translation_Rules", x => new { x.HashId, x.VehicleName });
                });
        }
        
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.6");

            // The entity is named by its full type name as a string rather than by a generic
            // argument, so this model keeps its shape even if the Wbdo_Rule class later changes.
            // HashId is listed first and the other properties follow alphabetically.
            modelBuilder.Entity("Posh.Data.DaoModel.Wbdo_Rule", b =>
                {
                    // Each Property call gives only the CLR type and store type. The column name
                    // defaults to the property name, which matches the columns created in Up.
                    b.Property<string>("HashId")
                        .HasColumnType("TEXT");

                    b.Property<string>("AfterMatch")
                        .HasColumnType("TEXT");

                    b.Property<string>("BeforeMatch")
                        .HasColumnType("TEXT");

                    b.Property<string>("CarConfiguration")
                        .HasColumnType("TEXT");

                    // DateTime maps to a TEXT column here, matching the CreationDate column in Up.
                    b.Property<DateTime>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("DaoModelPoshDaoModelBaseId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Rule_Body")
                        .HasColumnType("TEXT");

                    b.Property<string>("Rule_ContentType")
                        .HasColumnType("TEXT");

                    // Bool properties map to INTEGER columns, as they do in Up.
                    b.Property<bool>("Rule_CorrelateOriginalRequest")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Rule_Method")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rule_Multiple")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Rule_MustMatch")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Rule_Name")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rule_OrderOfExecution")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Rule_Output")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rule_OutputLocation")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Rule_OutputType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Rule_Path")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rule_ResponseStatusCode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Rule_RunIfOriginalRequestNotCorrelated")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Rule_SendOutputToHttpClient")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Rule_StackRules")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Rule_Transform")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rule_TransformMatchBehavior")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Rule_TransformType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VehicleName")
                        .HasColumnType("TEXT");

                    // Lists HashId, then VehicleName, in the same order as the primary key created
                    // in Up. This keeps the described model in step with the table's actual key.
                    b.HasKey("HashId", "VehicleName");

                    // Passing a null schema maps the entity to Wbdo_Translation_Rules with no
                    // schema qualifier, which matches the unqualified name used in Up.
                    b.ToTable("Wbdo_Translation_Rules", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
