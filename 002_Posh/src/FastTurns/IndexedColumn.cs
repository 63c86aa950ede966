namespace Posh.FastTurns;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Posh.Core;

public record IndexedColumn : IIndexedColumn
{
  /// <summary>
  /// Event is called when the width of the column changes.
  /// </summary>
  public event EventHandler WidthChanged;

  /// <summary>
  /// Event is called when the visibility of the column changes.
  /// </summary>        
  public event EventHandler VisibilityChanged;

  /// <summary>
  /// The width of the columns which indicates sections in the grid.
  /// </summary>
  public const double BORDER_WIDTH = 5;

  /// <summary>
  /// Read once when the column is created. With an AppFontSize of 12 this is 12 * 1.5 + 10 = 28,
  /// and a later font size change does not resize existing columns.
  /// </summary>
  private double width = DEFAULT_COLUMN_WIDTH;
  private bool isVisible = true;

  /// <summary>
  /// Index of this column in the list of columns.
  /// </summary>
  public int Index;

  private string columnId;
  private string propertyName;

  /// <summary>
  /// Flag indicating if this is a border column.
  /// </summary>
  public bool IsBorder;

  /// <summary>
  /// Flag indicating if the column should auto resize to the size of its contents.
  /// </summary>
  public bool IsAutoSize;

  /// <summary>
  /// Flag indicating if the column is read only.
  /// </summary>
  public bool IsReadOnly = true;

  /// <summary>
  /// Flag indicating if the column can be filtered on.
  /// </summary>
  public bool CanFilter;

  /// <summary>
  /// The font to use in the cells of this column.
  /// </summary>
  public FontFamily FontFamily;

  /// <summary>
  /// The color of the text in the cells of this column.
  /// </summary>
  public Brush Foreground;

  /// <summary>
  /// The default color of the cells in this column.
  /// </summary>
  public Brush CellBackground;

  /// <summary>
  /// The color of the cell containing the column name.
  /// </summary>
  public Brush HeaderBackground;

  /// <summary>
  /// The text alignment of the text in the cells of this column.
  /// </summary>
  public TextAlignment TextAlignment = TextAlignment.Center;

  private ItemPropertyInfo propertyInfo;

  /// <summary>
  /// The default width of a column.
  /// </summary>
  public static double DEFAULT_COLUMN_WIDTH => AppSettings.Default.AppFontSize * 1.5 + 10;

  /// <summary>
  /// Constructor.
  /// </summary>
  /// <param name="propertyName">The name of the column identifying the PropertyDescriptor it represents.</param>
  public IndexedColumn(string propertyName)
  {
    PropertyName = propertyName;
    // The id starts equal to the property name but can be changed independently afterwards.
    ColumnId = propertyName;
  }

  /// <summary>
  /// The unique id of this column.
  /// </summary>
  public string ColumnId
  {
    get => columnId;
    set => columnId = value;
  }

  /// <summary>
  /// The name of the column and the ItemPropertyInfo which represents it.
  /// </summary>
  public string PropertyName
  {
    get => propertyName;
    set => propertyName = value;
  }

  /// <summary>
  /// The default background for cells in each column.
  /// </summary>
  public Brush DefaultColor => CellBackground;

  /// <summary>
  /// The ItemPropertyInfo which represents this column.
  /// </summary>
  [Newtonsoft.Json.JsonIgnore]
  public ItemPropertyInfo PropertyInfo
  {
    // Excluded from JSON, so a deserialized column has no PropertyInfo until one is assigned.
    get => propertyInfo;
    set => propertyInfo = value;
  }

  /// <summary>
  /// The width of the column.
  /// </summary>
  public double Width
  {
    get
    {
      // A hidden column reports zero width but keeps its stored width, so showing it again
      // restores the earlier size.
      if (!isVisible) return 0;
      return width;
    }
    set
    {
      // This compares against the stored width rather than the getter, so setting a width while
      // hidden still stores it and raises WidthChanged even though Width keeps returning 0.
      if (width != value)
      {
        width = value;
        WidthChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }

  /// <summary>
  /// Controls whether the column is visible or not.
  /// </summary>
  public bool IsVisible
  {
    get => isVisible;
    set
    {
      if (isVisible != value)
      {
        isVisible = value;
        VisibilityChanged?.Invoke(this, EventArgs.Empty);
        // Toggling visibility switches the reported width between 0 and the stored width, so width
        // listeners are told as well, after VisibilityChanged.
        WidthChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }

  /// <summary>
  /// Returns true if the propertyname of this column is one of the following: Category, CategoryDescription or CategoryCode.
  /// These 3 columns are grouped together and can only be changed as a group.
  /// </summary>
  public bool IsCategoryColumn => PropertyName is "Category" or "CategoryDescription" or "CategoryCode";

  /// <summary>
  /// Returns true if the propertyname of this column is one of the following: SubCategory, SubCategoryDescription or SubCategoryCode.
  /// These 3 columns are grouped together and can only be changed as a group.
  /// </summary>
  public bool IsSubCategoryColumn => PropertyName is "SubCategory" or "SubCategoryDescription" or "SubCategoryCode";
}
