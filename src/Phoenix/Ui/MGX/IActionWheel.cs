/*
 * Declares contracts for the action wheel and inventory inset, plus delegate types for wheel
 * dismissal, which passes nothing, and selection, which passes the chosen action.
 */
using Phoenix.Gameplay;

namespace Phoenix.Ui.MGX {
	public interface IActionWheel {
		void Display (bool isPerson);
		void AddAction (WheelAction action);
		void AddUseItem (InventoryItem invItem, WheelAction action);
		void AddUseAnyItem (WheelAction action);
		void Dismiss ();
		void Dispose ();

		bool Visible { get; }
		void CallPriorityAction ();
	}

	public interface IInventoryInset {
		void Show (string inInventoryItem);
		void Dismiss ();
		void Clear ();
	}

	public delegate void ActionWheelDismissed ();

	public delegate void ActionWheelSelected (IAction action);
}
