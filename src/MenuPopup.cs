/*
 * In-game menu window kept as a singleton: it hides itself on Awake, opening it while spectating
 * leaves spectator mode instead of showing it, and GoToMenu hides it and asks the server to switch
 * to spectating.
 */
using UnityEngine;

public class MenuPopup : BasicWindow 
{
	public static MenuPopup instance;

	protected override void Awake ()
	{
	    base.Awake();
		instance = this;
		HideWindow(true);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}
    
    public static void Show()
	{
		instance.ShowWindow ();
	}

	public override void ShowWindow()
	{
		if (GameBoard.isSpectrator) {
			GameStartPanel.instance.UnSpectrate ();
		} else {
		    base.ShowWindow ();
		}
	}
	
	public static void Close()
	{
		instance.HideWindow (false);
	}

	public void GoToMenu()
	{
		HideWindow (false);
        NetworkManager.Instance.SendPacket(new RequestSpectrate());
	}
}
