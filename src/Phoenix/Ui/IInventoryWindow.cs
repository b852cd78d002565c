/*
 * Declares IInventoryWindow, an interface with no members, in Phoenix.Ui.
 */
namespace Phoenix.Ui
{
	public interface IInventoryWindow
	{
	}
}
