/*
 * Component that subscribes in Awake to one BasicEvent and, when it fires, applies the chosen
 * action: toggling the GameObject, toggling its Button's interactable flag, or hiding its
 * BasicWindow. The Button or BasicWindow is looked up only for the actions that use it, and the
 * handler skips the action when that component is missing. It unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
namespace events{
	public class BasicEventEnabler : MonoBehaviour {
		public BasicEvent onEvent;
		public EvtAction ActionOnEvent;
		public bool DisableAfterAwake;
		public bool DisableComponentAfterAwake;

		private Button buttonComponent;
        private BasicWindow windowComponent;

		[System.Serializable]
		public enum EvtAction{
			ENABLE,
			DISABLE,
			ENABLE_BUTTON_COMPONENT,
			DISABLE_BUTTON_COMPONENT,
			HIDE_WINDOW
		}

		void Awake(){
			// Subscribing before the optional SetActive(false) below keeps the listener registered
			// while the object is inactive, so a later ENABLE event can bring it back.
			BasicEventSystem.AddEventListener(onEvent, OnEvent);
			if(ActionOnEvent == EvtAction.DISABLE_BUTTON_COMPONENT || ActionOnEvent == EvtAction.ENABLE_BUTTON_COMPONENT){
				buttonComponent = GetComponent<Button>();
			}
            if (ActionOnEvent == EvtAction.HIDE_WINDOW) {
                windowComponent = GetComponent<BasicWindow>();
            }
			if(DisableAfterAwake){
				gameObject.SetActive(false);
			}
			// Takes effect only for the two button actions, since buttonComponent stays null for
			// every other action.
			if(DisableComponentAfterAwake && buttonComponent != null){
				buttonComponent.interactable = false;
			}
		}

		void OnEvent(object ignore){
			switch(ActionOnEvent){
				case EvtAction.ENABLE:
					gameObject.SetActive(true);
					break;
				case EvtAction.DISABLE:
					gameObject.SetActive(false);
					break;
				case EvtAction.ENABLE_BUTTON_COMPONENT:
					if(buttonComponent != null){
						buttonComponent.interactable = true;
					}
					break;
				case EvtAction.DISABLE_BUTTON_COMPONENT:
					if(buttonComponent != null){
						buttonComponent.interactable = false;
					}
					break;
                case EvtAction.HIDE_WINDOW:
                    if (windowComponent != null) {
                        windowComponent.HideWindow(false);
                    }
                    break;
			}
		}

		void OnDestroy(){
			BasicEventSystem.RemoveEventListener(onEvent, OnEvent);
		}

	}
}
