/*
 * Describes one column: the property it reads, its header text, a value accessor delegate, a
 * background brush, and its width and visibility. Width and IsVisible raise WidthChanged only when
 * the value actually changes. A hidden column reports zero width but keeps its stored width, so
 * showing it again restores the earlier width.
 */
using System;
using System.Windows.Media;

namespace Posh.Vin
{
    public class VinColumn
    {
        public VinColumn(string propertyName, string header, ValueAccessorDelegate valueAccessor)
        {
            PropertyName = propertyName;
            Header = header;
            ValueAccessor = valueAccessor;
            Background = VinBrushes.DEFAULT;
        }

        public event EventHandler ? WidthChanged;
        public ValueAccessorDelegate ValueAccessor { get; init; }
        public string PropertyName { get; set; }
        public string Header { get; set; }
        public bool IsAutoSize { get; set; } = true;
        public Brush Background { get; set; }

        public double Width
        {
            get
            {
                // For example, a column set to 120 reads 0 while hidden and 120 again once
                // visible.
                return IsVisible ? width : 0;
            }
            set
            {
                if(width != value)
                {
                    width = value;
                    OnWidthChanged();
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if(isVisible != value)
                {
                    isVisible = value;
                    // Visibility changes the effective width, so listeners to WidthChanged are
                    // notified here too.
                    OnWidthChanged();
                }
            }
        }

        public bool IsCategoryColumn
        {
            get 
            {
                // Only these three exact names count as category columns.
                return PropertyName switch
                {
                    "Category" or "CategoryDescription" or "CategoryCode" => true,
                    _ => false,
                };
            }
        }

        public bool IsSubCategoryColumn
        {
            get
            {
                return PropertyName switch
                {
                    "SubCategory" or "SubCategoryDescription" or "SubCategoryCode" => true,
                    _ => false,
                };
            }
        }

        public void OnWidthChanged()
        {
            WidthChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool isVisible = true;
        /// <summary>
        /// New columns start 30 wide until a width is assigned.
        /// </summary>
        private double width = 30;
    }
}
