/*
 * Declares PosMGXJournal, a class with no members, in Phoenix.Ui.MGX.
 */
namespace Phoenix.Ui.MGX
{
	public class PosMGXJournal
	{
	}
}
