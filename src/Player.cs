/*
 * Holds one connected player on the client, filled from a PlayerConnected packet, with helpers
 * that build display names carrying a coloured clan tag in Unity rich text.
 */
using UnityEngine;

public class Player {

	private string name;
	public int id, mass;
	public int skinId;
	public int materialId;
	public Color32 color;
	public int level;
	public int team;
	public int clanId;
	public string clanTag;
	public bool isVisible;
	

	public Player(PlayerConnected packet) {

		id = packet.id;
		name = packet.name.Trim();
		skinId = packet.skin;
		materialId = packet.material;
		color = packet.color;
		level = packet.level;
		team = packet.team;
		clanId = packet.clanId;
		clanTag = packet.clanTag;

	}

    public string LeaderName {
        get {
            if (string.IsNullOrEmpty(name))
                return withClanTag("Unnamed Cell", Config.CLAN_COLOR_LEADER);
            return withClanTag(name, Config.CLAN_COLOR_LEADER);
        }
    }

    public string NameWithClanTag {
        get {
            return withClanTag(name, Config.CLAN_COLOR_FIELD);
        }
    }

	public bool isMe {
		get { return id == GameBoard.playerId; }
	}

	/// <summary>
	/// Returns nick unchanged when the player has no clan id or no tag. Otherwise, for color "red",
	/// tag "AB" and nick "Bob", it returns
	/// &lt;color=red&gt;AB&lt;/color&gt;&lt;color=black&gt;|&lt;/color&gt;Bob.
	/// </summary>
	private string withClanTag(string nick, string color) {
		if (clanId == 0 || string.IsNullOrEmpty(clanTag))
			return nick;

		return string.Format("<color={0}>{1}</color><color=black>|</color>{2}", color, clanTag, nick);
	}

}
