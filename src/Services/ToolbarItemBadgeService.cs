using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DralaNor.Services
{
    /// <summary>
    /// Shows the badge value as the toolbar item's text; a badge drawn in transparent colours is
    /// hidden, so the text is then empty. (On Android the value would be drawn as a badge over the
    /// item's icon.)
    /// </summary>
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor, bool filled = true, float fontSize = 11)
        {
            item.Text = textColor.Alpha == 0 ? "" : value;
        }
    }
}
