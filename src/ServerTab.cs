/*
 * Tab for a room type; its label key is "@RoomType_" followed by the enum name, and OnValidate
 * rebuilds it in the editor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ServerTab : Tab
{
    public RoomType roomType;

	void Awake() {
        translationKey = "@RoomType_" + roomType;
	}

	protected override void OnValidate() {
		if (!Application.isPlaying) {
            Awake();
            base.OnValidate();
		}
	}


}
