/*
 * Extends the interface manager contract with the action wheel, inventory inset and journal.
 */
using Phoenix.Gameplay;
using Phoenix.Ui;
using UnityEngine;

namespace Phoenix.Ui.MGX {
	public interface IMGXInterfaceManager : IInterfaceManager {
		IActionWheel ActionWheel {
			get;
		}

		IInventoryInset InventoryInset {
			get;
		}
		
		PosMGXJournal Journal {
			get;
		}
	}
}
