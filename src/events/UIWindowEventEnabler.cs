/*
 * Shows or hides its GameObject when a given UIWindow shows or closes: with EnableWhenWindowShows
 * true it is active while the window is open, and with false the reverse.
 */
using UnityEngine;

namespace events{
	public class UIWindowEventEnabler : MonoBehaviour {
		public UIWindow window;
		public bool DisableAfterAwake;
		public bool EnableWhenWindowShows = true;

		void Awake(){
			UIEventSystem.AddEventListener(UIEvent.WINDOW_SHOW, window, WindowEnabled);
			UIEventSystem.AddEventListener(UIEvent.WINDOW_CLOSE, window, WindowDisabled);
			if(DisableAfterAwake){
				gameObject.SetActive(false);
			}
		}

		void WindowEnabled(UIWindow win, object ignore){
			gameObject.SetActive(EnableWhenWindowShows);
		}

		void WindowDisabled(UIWindow win, object ignore){
			gameObject.SetActive(!EnableWhenWindowShows);
		}
		
		/// <summary>
		/// Removes both listeners so the static registry keeps no handlers of a destroyed object.
		/// </summary>
		void OnDestroy(){
			UIEventSystem.RemoveEventListener(UIEvent.WINDOW_SHOW, window, WindowEnabled);
			UIEventSystem.RemoveEventListener(UIEvent.WINDOW_CLOSE, window, WindowDisabled);
		}
	}
}
