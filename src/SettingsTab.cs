/*
 * Tab for the settings window whose label key comes from its Type, such as "@Settings_TabAbout";
 * OnValidate rebuilds the key outside play mode before redrawing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class SettingsTab : Tab
{

	public enum SettingsTabType {
		Main,
		About,
        Account
	}

	public SettingsTabType Type;

	void Awake() {
		translationKey = "@Settings_Tab" + Type.ToString ();
	}

	protected override void OnValidate() {
		if (!Application.isPlaying) {
			Awake();
            base.OnValidate();
		}
	}


}
