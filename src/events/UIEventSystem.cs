/*
 * Static listener registry keyed on a UIEvent and UIWindow pair folded into one int by getHash;
 * listeners receive the window as well as the data. Each key is seeded with a no-op, so firing
 * after all listeners are removed does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace events{
	public class UIEventSystem : MonoBehaviour {

		static Dictionary<int, Action<UIWindow, object>> events = new Dictionary<int, Action<UIWindow, object>>();

		public static void AddEventListener(UIEvent evt, UIWindow win, Action<UIWindow, object> act){
			int h = getHash(evt, win);
			if(!events.ContainsKey(h)){
				events.Add(h, ( a, b ) => { });
			}
			events[h] += act;
		}

		public static void RemoveEventListener(UIEvent evt, UIWindow win,Action<UIWindow, object> act){
			int h = getHash(evt, win);
			if(!events.ContainsKey(h)){
				return;
			}
			events[h] -= act;
		}

		public static void FireEvent(UIEvent evt, UIWindow win, object data){
			int h = getHash(evt, win);
			if(!events.ContainsKey(h)){
				return;
			}
			events[h](win, data);
		}

		static int getHash(UIEvent evt, UIWindow win){
			// Example: event 2 and window 15 give 2*1000+15 = 2015; keys stay distinct per pair
			// only while window values are below 1000.
			int hash = (int) evt * 1000;
			hash += (int) win;
			return hash;
		}
	}
}
