/*
 * Which parts of an RSS entry are shown: title, description, both or none. None sits at 3, so the
 * zero default shows the title.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum RssItemDataShow
    {
        [Description("ShowTitle")]RSS_SHOW_TITLE = 0,
        [Description("ShowDescription")]RSS_SHOW_DESCRIPTION = 1,
        [Description("ShowTitleAndDescription")]RSS_SHOW_TITLE_AND_DESC = 2,
        [Description("ShowNone")]RSS_SHOW_NONE = 3
    }
}
