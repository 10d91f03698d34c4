/*
 * Puts a coloured text badge on a page's toolbar item, filled and at font size 11 unless told
 * otherwise.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace DralaNor.Services
{
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor, bool filled = true, float fontSize = 11);
    }
}
