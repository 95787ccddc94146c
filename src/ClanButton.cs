using events;
using UnityEngine;

public class ClanButton : MonoBehaviour
{
	void Awake()
	{
		BasicEventSystem.AddEventListener(BasicEvent.UPDATED_PLAYER_INFO, PlayerInfo);
	}

	/// <summary>
	/// Below level 5 and without a clan, the button is hidden. Otherwise it is shown only while the
	/// start panel is open.
	/// </summary>
	void PlayerInfo(object pack)
	{
		//Clan should be enabled at level 5
		if (!GameBoard.accInfo.haveClan && GameBoard.accInfo.level < Config.CLAN_MIN_PLAYER_LEVEL) // 5 level
		{
			this.gameObject.SetActive(false);
		}
		else if (GameStartPanel.Instance.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Covers activation by other code before player info arrives.
	/// </summary>
	void OnEnable()
	{
		//Clan should be enabled at level 5
		if (!GameBoard.accInfo.haveClan && GameBoard.accInfo.level < Config.CLAN_MIN_PLAYER_LEVEL) // 5 level
		{
			this.gameObject.SetActive(false);
		}
	}
}
