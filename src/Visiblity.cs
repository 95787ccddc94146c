/*
 * Forwards Unity renderer visibility changes to the linked CellController as SetVisible true or
 * false.
 */
using UnityEngine;

public class Visiblity : MonoBehaviour {

	public CellController cell;

	void OnBecameVisible() {
		cell.SetVisible(true);
	}

	void OnBecameInvisible() {
		cell.SetVisible(false);
	}

}
