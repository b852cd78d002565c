/*
 * Declares IAction, an interface with no members, in Phoenix.Gameplay.
 */
namespace Phoenix.Gameplay
{
	public interface IAction
	{
	}
}
