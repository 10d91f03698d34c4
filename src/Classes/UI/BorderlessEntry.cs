/*
 * An Entry subclass that adds no members, so it behaves exactly like Entry.
 */
namespace DralaNor.Classes.UI;

public class BorderlessEntry : Entry
{
	
}
