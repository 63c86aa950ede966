/*
 * Defines the ordered set of grid columns, builds lookups over them, and exposes operations to
 * show, hide and auto-size them. The constructor calls InitializeColumns. It takes the column
 * templates from the overridable CreateColumns and gives each one its position as its Index. It
 * matches each column to a property of the given type and forwards each column's width and
 * visibility events through the collection's own events. After that, callers find columns by
 * property name or index and toggle named groups. Auto-sizing is handed to a
 * ResizeColumnsDispatcher, which must be assigned before AutoResizeColumnWidths is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Posh.FastTurns.Resources;
using Precision.Common;
using static Posh.Logging;
namespace Posh.FastTurns;

public class ColumnCollection
{

    /// <summary>
    /// Keyed by PropertyName; when several columns share a name, only the first one in Items is
    /// reachable here.
    /// </summary>
    private Dictionary<string, IndexedColumn> _propertyNameLookup;
    /// <summary>
    /// Keyed by Index, which equals each column's position in Items, so a lookup here and
    /// Items[index] refer to the same column.
    /// </summary>
    private Dictionary<int, IndexedColumn> _indexLookup;

    /// <summary>
    /// Index of the column whose PropertyName is "Proposed"; it stays 0 if no such column exists.
    /// With the base column list it is 19, because that column is the twentieth item yielded.
    /// </summary>
    public readonly int ProposedIndex;

    /// <summary>
    /// Property metadata of the columns that matched a property on the type, in column order;
    /// columns without a match are left out.
    /// </summary>
    public List<ItemPropertyInfo> PropInfoList { get; private set; }
    /// <summary>
    /// Not set by the constructor; AutoResizeColumnWidths throws a NullReferenceException until it
    /// is assigned.
    /// </summary>
    public ResizeColumnsDispatcher ResizeColumnsDispatcher { get; set; }


    /// <summary>
    /// Ordered as CreateColumns yields them; each element's Index matches its position.
    /// </summary>
    public IndexedColumn[] Items { get; set; }

    protected static readonly FontFamily boldFont = new("Calibri Bold Italic");
    /// <summary>
    /// Template for the thin separator columns; CreateColumns yields copies of it with `with`,
    /// sometimes narrowing Width to 1.
    /// </summary>
    protected static readonly IndexedColumn border = new("DealerID")
    {
        CellBackground = Palette.Brushes.BORDER,
        HeaderBackground = Palette.Brushes.BORDER,
        Foreground = Palette.Brushes.BORDER,
        IsBorder = true,
        Width = 5
    };

    /// <summary>
    /// Raised with the changed column as sender, because InitializeColumns relays each column's own
    /// events here.
    /// </summary>
    public event EventHandler ColumnWidthChanged;
    public event EventHandler ColumnVisibilityChanged;


    internal ColumnCollection(Type type)
    {
        InitializeColumns(type);
        // The lookup runs after InitializeColumns because _propertyNameLookup is only built there.
        if(_propertyNameLookup.TryGetValue("Proposed", out var column))
        {
            this.ProposedIndex = column.Index;
        }
    }

    public bool TryGetColumn(string propertyName, out IndexedColumn columnDetail)
    {
        return _propertyNameLookup.TryGetValue(propertyName, out columnDetail);
    }

    /// <summary>
    /// Returns false for any index with no column. A miss logs a warning, except for -1, which
    /// returns quietly.
    /// </summary>
    public bool TryGetColumn(int index, out IndexedColumn columnDetail)
    {
        columnDetail = null;
        if (index == -1)
        {
            return false;
        }

        if (_indexLookup.TryGetValue(index, out columnDetail))
        {
            return true;
        }

        ForContext("ColumnCollection.TryGetColumn").Warning("Only {count} columns exist. Index ({index}) is out of range", _indexLookup.Count, index);
        return false;
    }
    public void AutoResizeColumnWidths()
    {
        // Only visible auto-size columns are queued. Hidden columns are skipped, since there is no
        // content to measure.
        var columnsToResize = Items.Where(x => x.IsAutoSize && x.IsVisible).ToArray();
        ResizeColumnsDispatcher.InvokeSetGridColumnWidths(columnsToResize);
    }

    public void ShowHideAdjustmentColumns(bool show)
    {
        // Passes ColumnIds to ShowHideColumns, so these must match each column's ColumnId, not its
        // PropertyName.
        ShowHideColumns(show, "DealerSalesAdjustment", "DealerInventoryAdjustment", "MarketAreaSalesAdjustment", "MarketAreaInventoryAdjustment", "RegionSalesAdjustment", "RegionInventoryAdjustment");
    }
    public void ShowHideExtraColumns(bool show)
    {
        ShowHideColumns(show, "TurnRateAdjustment", "SupplyAdjustment", "DemandScore");
    }
    public void ShowHideSubCategoryColumns(bool show)
    {
        ShowHideColumns(show,  "SubCategoryCode", "SubCategoryDescription");
    }
    public void ShowHideScheduledColumn(bool show)
    {
        ShowHideColumns(show,  "DealerInventoryScheduled");
    }

    /// <summary>
    /// Sets IsVisible on every column whose ColumnId is in the list. Names that match nothing are
    /// ignored. Each change raises the column's VisibilityChanged, which is relayed through
    /// ColumnVisibilityChanged.
    /// </summary>
    public void ShowHideColumns(bool show, params string[] columnIds)
    {
        Items.Where(x => columnIds.Contains(x.ColumnId)).ForEach(x => x.IsVisible = show).Consume();
    }
    

    private void InitializeColumns(Type type)
    {
        // All item properties of the type, searched below by case-insensitive name for each
        // column.
        var allItemPropertyInfos = type.GetAllItemPropertyInfos();
        // The generator is materialised once, so each yielded column becomes one element in a
        // fixed order.
        Items = CreateColumns().ToArray();
        for (int i = 0; i < Items.Length; i++)
        {
            // `with` makes a new column with the position and property filled in. The events below
            // are attached to this copy, the one stored in Items. PropertyInfo is null when no
            // property name matches.
            Items[i] = Items[i] with
            {
                Index = i,
                PropertyInfo = allItemPropertyInfos.FirstOrDefault(y => y.Name.Equals(Items[i].PropertyName, StringComparison.OrdinalIgnoreCase)),
                
            };
            // Handlers are attached per column so that subscribers need only listen to the
            // collection.
            Items[i].WidthChanged += (s, e) => ColumnWidthChanged?.Invoke(s, e);
            Items[i].VisibilityChanged += (s, e) => ColumnVisibilityChanged?.Invoke(s, e);
        }

        // Index values are 0..Length-1 and unique, so building this dictionary cannot hit a
        // duplicate key.
        _indexLookup = Items.ToDictionary(x => x.Index);
        // Grouping first keeps only the first column per PropertyName. Repeated names, such as the
        // border copies, would otherwise make ToDictionary throw.
        _propertyNameLookup = Items.GroupBy(x => x.PropertyName).Select(x => x.First()).ToDictionary(x => x.PropertyName);
        PropInfoList = Items.Where(x => x.PropertyInfo != null).Select(x => x.PropertyInfo).ToList();
    }

    /// <summary>
    /// Yield order becomes column order and Index. Overrides that insert or remove columns shift
    /// every later Index, including ProposedIndex.
    /// </summary>
    protected virtual IEnumerable<IndexedColumn> CreateColumns()
    {
        // Left-aligned, filterable and auto-sized. This is the first grouping column.
        yield return new IndexedColumn("CategoryDescription")
        {
            TextAlignment = TextAlignment.Left,
            CanFilter = true,
            IsAutoSize = true,
        };
        yield return new IndexedColumn("CategoryCode")
        {
            CanFilter = true,
            IsAutoSize = true,
        };
        
        yield return new IndexedColumn("SubCategoryDescription")
        {
            CanFilter = true,
            TextAlignment = TextAlignment.Right,
            IsAutoSize = true,
        };
        yield return new IndexedColumn("SubCategoryCode")
        {
            CanFilter = true,
            FontFamily = boldFont,
            IsAutoSize = true,
        };
        // `with { }` yields a separate copy of the border template for each separator. Indexes are
        // then assigned per copy, not to the one shared template.
        yield return border with { };

        yield return new IndexedColumn("VinDealerSalesAvgDOL")
        {
            CellBackground = Palette.Brushes.REGION_SALES,
            HeaderBackground = Palette.Brushes.REGION_SALES
        };
        yield return new IndexedColumn("VinDealerSalesTotal")
        {
            CellBackground = Palette.Brushes.REGION_SALES,
            HeaderBackground = Palette.Brushes.REGION_SALES
        };
        yield return new IndexedColumn("VinDealerSalesMix")
        {
            CellBackground = Palette.Brushes.REGION_SALES,
            HeaderBackground = Palette.Brushes.REGION_SALES,
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 4,
        };
        yield return border with { };


        yield return new IndexedColumn("DealerSalesAvgDOL");
        yield return new IndexedColumn("DealerSalesTotal")
        {
            FontFamily = boldFont,
            IsReadOnly = false
        };
        // Editable and hidden by default; ShowHideAdjustmentColumns toggles this column and the
        // other five adjustment columns.
        yield return new IndexedColumn("DealerSalesAdjustment")
        {
            FontFamily = boldFont,
            IsReadOnly = false,
            IsVisible = false,
            HeaderBackground = Palette.Brushes.ADJUSTMENT,
            CellBackground = Palette.Brushes.ADJUSTMENT,
        };
        yield return new IndexedColumn("DealerSalesMix")
        {
            CellBackground = Palette.Brushes.MIX,
            HeaderBackground = Palette.Brushes.MIX,
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 4
        };
        yield return border with { };

        yield return new IndexedColumn("DealerInventoryAvgDOL");
        yield return new IndexedColumn("DealerInventoryVolume");
        yield return new IndexedColumn("DealerInventoryInTransit");
        // Hidden at start; ShowHideScheduledColumn shows or hides it.
        yield return new IndexedColumn("DealerInventoryScheduled")
        {
            IsVisible = false,
            HeaderBackground = Palette.Brushes.RED
        };
        yield return new IndexedColumn("DealerInventoryAdjustment")
        {
            IsReadOnly = false,
            IsVisible = false,
            HeaderBackground = Palette.Brushes.ADJUSTMENT,
            CellBackground = Palette.Brushes.ADJUSTMENT,
        };
        yield return new IndexedColumn("Proposed")
        {
            HeaderBackground = Palette.PROPOSED,
            CellBackground = Palette.PROPOSED
        };
        yield return new IndexedColumn("Suggested")
        {
            HeaderBackground = Palette.Brushes.TARGET_MIX_HEADER,
            CellBackground = Palette.Brushes.TARGET_MIX_HEADER,
            IsVisible = false
        };
        yield return new IndexedColumn("DealerInventoryTotal")
        {
            FontFamily = boldFont,
        };
        yield return new IndexedColumn("DealerInventoryMix")
        {
            CellBackground = Palette.Brushes.MIX,
            HeaderBackground = Palette.Brushes.MIX,
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 4
        };
        yield return border with { };
        yield return new IndexedColumn("Variance")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 8,
            HeaderBackground = Palette.Brushes.VAR2TARGET_HEADER,
        };
        // A narrower 1-unit separator between the single-value columns that follow.
        yield return border with { Width = 1 };
        yield return new IndexedColumn("TargetMix")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH+8,
            HeaderBackground = Palette.Brushes.TARGET_MIX_HEADER,
        };
        yield return border with { Width = 1 };
        // Hidden at start; ShowHideExtraColumns toggles it together with TurnRateAdjustment and
        // SupplyAdjustment.
        yield return new IndexedColumn("DemandScore")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH+8,
            HeaderBackground = Palette.Brushes.DEMAND_SCORE_HEADER,
            IsVisible = false
        };
        yield return border with { Width = 1 };
        yield return new IndexedColumn("TurnRateAdjustment")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 8,
            HeaderBackground = Palette.Brushes.AVG_TURN_HEADER,
            IsVisible = false,
        };
        yield return new IndexedColumn("AverageTurnPercent")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH +8,
            HeaderBackground = Palette.Brushes.AVG_TURN_HEADER,
        };
        yield return border with { Width = 1 };
        yield return new IndexedColumn("SupplyAdjustment")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 8,
            HeaderBackground = Palette.Brushes.MARKET_HEAT_HEADER,
            IsVisible = false
        };
        yield return new IndexedColumn("OverstockPercentage")
        {
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 8,
            HeaderBackground = Palette.Brushes.MARKET_HEAT_HEADER,
        };
        yield return border with { };


        yield return new IndexedColumn("MarketAreaSalesAvgDOL");
        yield return new IndexedColumn("MarketAreaSalesTotal")
        {
            FontFamily = boldFont,
        };
        yield return new IndexedColumn("MarketAreaSalesAdjustment")
        {
            IsReadOnly = false,
            IsVisible = false,
            HeaderBackground = Palette.Brushes.ADJUSTMENT,
            CellBackground = Palette.Brushes.ADJUSTMENT,
        };
        yield return new IndexedColumn("MarketAreaSalesMix")
        {
            CellBackground = Palette.Brushes.MIX,
            HeaderBackground = Palette.Brushes.MIX,
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 4
        };
        yield return border with { };

        yield return new IndexedColumn("MarketAreaInventoryAvgDOL");
        yield return new IndexedColumn("MarketAreaInventoryVolume");
        yield return new IndexedColumn("MarketAreaInventoryInTransit");
        yield return new IndexedColumn("MarketAreaInventoryAdjustment")
        {
            IsReadOnly = false,
            IsVisible = false,
            HeaderBackground = Palette.Brushes.ADJUSTMENT,
            CellBackground = Palette.Brushes.ADJUSTMENT,
        };
        yield return new IndexedColumn("MarketAreaInventoryTotal")
        {
            FontFamily = boldFont,
            IsReadOnly = false,
        };
        yield return new IndexedColumn("MarketAreaInventoryMix")
        {
            CellBackground = Palette.Brushes.MIX,
            HeaderBackground = Palette.Brushes.MIX,
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH + 4
        };
        yield return border with { };


        yield return new IndexedColumn("RegionSalesAvgDOL")
        {
            CellBackground = Palette.Brushes.REGION_SALES,
            HeaderBackground = Palette.Brushes.REGION_SALES
        };
        yield return new IndexedColumn("RegionSalesTotal")
        {
            FontFamily = boldFont,
            CellBackground = Palette.Brushes.REGION_SALES,
            HeaderBackground = Palette.Brushes.REGION_SALES
        };
        yield return new IndexedColumn("RegionSalesAdjustment")
        {
            IsReadOnly = false,
            IsVisible = false,
            HeaderBackground = Palette.Brushes.ADJUSTMENT,
            CellBackground = Palette.Brushes.ADJUSTMENT,
        };
        yield return new IndexedColumn("RegionSalesMix")
        {
            CellBackground = Palette.Brushes.REGION_SALES,
            HeaderBackground = Palette.Brushes.REGION_SALES
        };
        yield return border with { };

        yield return new IndexedColumn("RegionInventoryAvgDOL");
        yield return new IndexedColumn("RegionInventoryVolume");
        yield return new IndexedColumn("RegionInventoryInTransit");
        yield return new IndexedColumn("RegionInventoryAdjustment")
        {
            IsReadOnly = false,
            IsVisible = false,
            HeaderBackground = Palette.Brushes.ADJUSTMENT,
            CellBackground = Palette.Brushes.ADJUSTMENT,
        };
        yield return new IndexedColumn("RegionInventoryTotal")
        {
            FontFamily = boldFont,
        };
        // The last column, widened by a factor of 1.1 over the default instead of by a fixed
        // amount.
        yield return new IndexedColumn("RegionInventoryMix")
        {
            CellBackground = Palette.Brushes.MIX,
            HeaderBackground = Palette.Brushes.MIX,
            Width = IndexedColumn.DEFAULT_COLUMN_WIDTH * 1.1
        };
    }
}
