/*
 * Two menu item kinds, Browse and About, valued 0 and 1.
 */
namespace DralaNor.Models
{
    public enum MenuItemType
    {
        Browse,
        About,
    }
}
