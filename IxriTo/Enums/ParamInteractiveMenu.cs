/*
 * Menu arrangements. Tables of one to four columns take values 0 to 3, so the column count is the
 * value plus one; after them come side columns, per-button positions and two carousel modes.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ParamInteractiveMenu
    {
        [Description("Table1Column")]Table1Col = 0,
        [Description("Table2Columns")]Table2Col = 1,
        [Description("Table3Columns")]Table3Col = 2,
        [Description("Table4Columns")]Table4Col = 3,
        [Description("ColumnOnTheRight")]Right1Col = 4,
        [Description("ColumnOnTheLeft")]Left1Col = 5,
        [Description("PositionSetForButton")]PositionSetForButton = 6,
        [Description("Carousel")]Carousel = 7,
        [Description("CarouselLoop")]CarouselLoop = 8
    }
}
