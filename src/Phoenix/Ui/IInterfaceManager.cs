/*
 * Declares the interface manager contract: read-only access to UI parts such as menus, cursor,
 * inventory and fader, plus named subroutines, time-scale control and reset.
 */
using Phoenix.Gameplay;
using UnityEngine;

namespace Phoenix.Ui
{
	public interface IInterfaceManager
	{
		IMainMenu MainMenu
		{
			get;
		}

		IMenuBar MenuBar
		{
			get;
		}

		ICursorManager CursorManager
		{
			get;
		}

		ICaption Caption
		{
			get;
		}

		IInventoryWindow InventoryWindow
		{
			get;
		}

		ITopicWindow TopicWindow
		{
			get;
		}

		IScreenFader ScreenFader
		{
			get;
		}

		ICustomSaveElements CustomSaveElements
		{
			get;
		}

		/// <summary>
		/// Subroutines are registered, called and returned from by string name; CallSubroutine also
		/// takes an action named as the one to return to.
		/// </summary>
		void AddSubroutine(string subroutineName, IAction subroutine);

		void ReturnFromSubroutine(string subroutineName);

		void CallSubroutine(string subroutineName, IAction returnAction);

		void LoadDataMaps(string diagramName);

		void ClearSubroutines();

		void PostGlobalVariableStuff();

		void Reset();

		Vector3 GetCameraGateMultiplier();

		string GetLog();

		bool AutoSelectNewInventory();

		void NotifyOnNewHint(HintPage hintPage);

		void SetTimeScale(float timeScale);

		void SetFastTimeScale();

		void SetNormalTimeScale();

		void StartBugReport();
	}
}
