/*
 * Declares InventoryItem, a class with no members, in Phoenix.Gameplay.
 */
namespace Phoenix.Gameplay
{
	public class InventoryItem
	{
	}
}
