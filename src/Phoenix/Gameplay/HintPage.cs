/*
 * Declares HintPage, a class with no members, in Phoenix.Gameplay.
 */
namespace Phoenix.Gameplay
{
	public class HintPage
	{
	}
}
