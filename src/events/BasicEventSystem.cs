/*
 * Static registry mapping each BasicEvent to a multicast Action<object>; FireEvent passes the data
 * to every listener of that event and ignores events never subscribed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace events{
	public class BasicEventSystem {

		static Dictionary<BasicEvent, Action<object>> events = new Dictionary<BasicEvent, Action<object>>();

		public static void AddEventListener(BasicEvent evt, Action<object> act){
			if(!events.ContainsKey(evt)){
				// Seeded with a no-op so the delegate stays non-null even after every listener is
				// removed.
				events.Add(evt, ( a ) => { });
			}
			events[evt] += act;
		}

		public static void RemoveEventListener(BasicEvent evt, Action<object> act){
			if(!events.ContainsKey(evt)){
				return;
			}
			events[evt] -= act;
		}

		public static void FireEvent(BasicEvent evt, object data){
			if(!events.ContainsKey(evt)){
				return;
			}
			events[evt](data);
		}
	}
}
