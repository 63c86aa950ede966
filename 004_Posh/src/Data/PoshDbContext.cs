/*
 * Maps the application's entity classes onto named database tables through Entity Framework Core
 * and adds one query helper for stashed orders. OnModelCreating gives each entity its table name
 * and a key, most of them composite, because EF needs a key to identify and track every row it
 * reads. Two tables declare triggers, which changes how EF writes to them. GetStashedOrdersAsync
 * queries the StashedOrders set configured at the end of OnModelCreating.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Serilog;

namespace Posh.Data;

public class PoshDbContext : DbContext
{
    public static string DbName { get; } = "localv5.db";

    public bool IsRemote { get; set; }

    public DbSet<DealerVehicle> DealerVehicles { get; set; }

    public DbSet<FastTurnEntity> FastTurns { get; set; }

    public DbSet<FastTurnCutomTotalsMapping> FastTurnCutomTotalsMappings { get; set; }

    public DbSet<CustomColor> CustomColors { get; set; }

    public DbSet<FastTurnProgress> FastTurnProgress { get; set; }
    public DbSet<TableSync> TableSync { get; set; }

    public DbSet<PofAnchorColumn> PofAnchorColumns { get; set; }

    public DbSet<Rule> Rules { get; set; }
    public DbSet<TranslationRule> TranslationRules { get; set; }

    public DbSet<PofHideOrder> PofHideOrders { get; set; }

    public DbSet<InventoryRefraiming> InventoryRefraimings { get; set; }

    public DbSet<Translation> Translations { get; set; }
    public DbSet<VinLotSummary> VinLotSummaries { get; set; }
    public DbSet<VINDetailRecord> VINDetails { get; set; }
    public DbSet<VINDetailStatus> VinDetailStatuses { get; set; }
    public DbSet<TempOrders> StashedOrders { get; set; }

    public DbSet<FastTurnCalculatorOptionPriority> FastTurnCalculatorOptionPriorities { get; set; }

    /// <summary>
    /// These two sets are protected, so only derived contexts can query them. Both entities are
    /// still configured in OnModelCreating and so are part of the model.
    /// </summary>
    protected DbSet<SpecialtyConfig> SpecialtyConfigs { get; set; }
    protected DbSet<PofOrderTemplate> PofOrderTemplates { get; set; }
    public DbSet<VinCustomOrderGuide> VinCustomOrderGuides { get; set; }
    protected ILogger log { get; } = Posh.Logging.ForContext(nameof(PoshDbContext));

    protected PoshDbContext() {}
    /// <summary>
    /// Takes non-generic options so that a derived context can pass options built for its own type.
    /// </summary>
    public PoshDbContext(DbContextOptions options)
        : base(options)
    { }
    public PoshDbContext(DbContextOptions<PoshDbContext> options)
        : base(options)
    { }


    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // A dealer's vehicle is identified by DealerID and VehicleName together. Neither column
        // alone is unique.
        modelBuilder.Entity<DealerVehicle>().ToTable("vwDealerVehicles").HasKey(e => new { e.DealerID, e.VehicleName });
        modelBuilder.Entity<SpecialtyConfig>().ToTable("Vehicle_Specialty").HasKey(x => new { x.VehicleName, x.SpecialtyName, x.Category });
        modelBuilder.Entity<PofAnchorColumn>(entity =>
        {
            entity.ToTable("vwPosh_Anchor_Column");
            entity.HasKey(x => new { x.ID, x.IsStandard });
            entity.HasIndex(x => x.VehicleName);
        });

        modelBuilder.Entity<PofHideOrder>(entity =>
        {
            entity.ToTable("POF_Hide_Orders_With_Code");
            entity.HasKey(x => new { x.VehicleName, x.ConcepCode });
        });
        modelBuilder.Entity<PofOrderTemplate>(entity =>
        {
            // Declaring any trigger, whatever its name, makes EF Core's SQL Server provider stop
            // using an OUTPUT clause when saving to this table. The name itself is only a label.
            entity.ToTable("POF_Order_Template", tb => tb.HasTrigger("HasNoTrigger"));
            entity.HasKey(x => new { x.TemplateName, x.VehicleName, x.DealerID });
        });

        modelBuilder.Entity<Rule>(entity =>
        {
            entity.ToTable("vwPosh_Rules");
            // All five columns make up the key. If one were left out, rows differing only in that
            // column would be resolved to a single tracked instance, and the others would be lost
            // from query results.
            entity.HasKey(x =>
                new
                {
                    x.RulesRuleID,
                    x.DealerID,
                    x.VehicleName,
                    x.RunCondition,
                    x.Criteria
                });
        });

        modelBuilder.Entity<Translation>(entity =>
        {
            entity.ToTable("vwPosh_Wbdo_Translation")
                  .HasKey(x => new { x.VehicleKey, x.WersCode });
        });

        modelBuilder.Entity<TranslationRule>(entity =>
        {
            entity.ToTable("Wbdo_Translation_Rules")
                  .HasKey(x => new { x.RulesRuleID, x.VehicleName });
        });

        modelBuilder.Entity<InventoryRefraiming>(entity =>
        {
            entity.ToTable("vwInventory_Reframing_For_Grid")
                  .HasKey(x => new { x.RegionCode,
                                     x.VehicleName,
                                     x.ShortCode,
                                     x.ColumnPriority
                      });
        });

        modelBuilder.Entity<FastTurnEntity>(entity =>
            {
                entity.ToTable("vwPosh_FastTurn_Detail");
                // EF reads and writes the backing fields directly, bypassing any logic in the
                // property accessors.
                entity.UsePropertyAccessMode(PropertyAccessMode.Field);
                // The index is given by property names as strings. They must match the entity's
                // property names, or model building fails.
                entity.HasIndex(new string[] { "DealerCode", "VehicleName" });
                entity.HasKey(x => x.HashKey);
                // Attributes is stored as the text from its ToString and rebuilt on load with its
                // string constructor. EF does not pass nulls to value converters, so the
                // null-forgiving operator only quiets the compiler.
                entity.Property(x => x.Attributes).HasConversion(x => x!.ToString(), x => new Attributes(x));
            });
        modelBuilder.Entity<FastTurnCalculatorOptionPriority>(entity =>
        {
            entity.ToTable("FastTurn_Calculator_OptionPriority", a => a.HasTrigger("dummy"));
            entity.HasKey(x => x.VehicleName);
        });
        modelBuilder.Entity<FastTurnProgress>(entity =>
        {
            entity.ToTable("FastTurn_Progress");
            entity.HasKey(x => new { x.DealerCode, x.VehicleName });
        });

        modelBuilder.Entity<FastTurnCutomTotalsMapping>(entity =>
        {
            entity.ToTable("vwPosh_FastTurn_CustomTotals_Mapping");
            entity.HasKey(x => new { x.DealerID, x.Period, x.VehicleName, x.ParentHashKey, x.ChildHashKey });
        });

        modelBuilder.Entity<CustomColor>(entity =>
        {
            entity.ToTable("vwPosh_CustomColors");
            entity.HasKey(x => x.ColorCode);
        });

        modelBuilder.Entity<VINDetailRecord>(entity =>
        {
            entity.HasIndex(x => new { x.DealerID, x.Vehicle, });
            entity.HasKey(x => new { x.DealerID, x.VIN });
            entity.ToTable("vwPosh_Vin_Detail");
        });

        modelBuilder.Entity<VinLotSummary>(entity =>
        {
            entity.ToTable("vwPosh_Vin_Lot_Summary");
            entity.HasKey(x => new { x.DealerID, x.Category, x.GroupName});
            entity.HasIndex(new string[]{"DealerID"});
        });

        modelBuilder.Entity<VINDetailStatus>(entity =>
        {
            entity.ToTable("vwPosh_Vin_Detail_Status");
            entity.HasKey(x => new { x.DealerID, x.VehicleName});
        });

        modelBuilder.Entity<VinCustomOrderGuide>(entity =>
        {
            entity.ToTable("vwPosh_Vin_CustomOrderGuide");
            entity.HasKey(x => new { x.VehicleName, x.ConcepCode });
        });

        // DealerCode and VehicleKey form the key, which allows one stash per dealer and vehicle.
        modelBuilder.Entity<TempOrders>()
                    .ToTable("StashedOrders")
                    .HasKey(x => new { x.DealerCode, x.VehicleKey});
    }
    /// <summary>
    /// Filters on both key columns, so at most one row matches. It returns that row's Json, or null
    /// when nothing is stashed. AsNoTracking keeps the row out of the change tracker.
    /// </summary>
    public async Task<string> GetStashedOrdersAsync(IDealerVehicle vehicle) => await StashedOrders.AsNoTracking().Where(x => x.DealerCode == vehicle.DealerCode && x.VehicleKey == vehicle.VehicleKey).Select(x => x.Json).FirstOrDefaultAsync();

    public override void Dispose()
    {
        base.Dispose();
    }
}
