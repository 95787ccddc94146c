/*
 * Decodes the player's own account state and pushes it into the rest of the client. ReadImpl
 * reads, in exactly this order: coins, a smile-count table, a skin unlock flag, a skin-to-time
 * table, boost counters, selected skin, level, experience, name and clan data. Process refreshes
 * GameBoard.accInfo first, then the nick, the shop coins and the skin locks, and finally raises
 * UPDATED_PLAYER_INFO with this packet.
 */
using System.Collections.Generic;
using events;

public class MyPlayerInfo : Packet {
    public int coins;

    public Dictionary<int, int> smiles = new Dictionary<int, int>();

    public bool skinsUnlocked;
    public Dictionary<int, int> skins = new Dictionary<int, int>();

    public int videosLeft;
    public int massBoostLeft;
    public int unionBoostLeft;

    public int selectedSkin;
    public int showMassLeft;

    public int level;
    public long exp;
    public string lastName;

    public int clanId;
    public int clanPerms;


    public MyPlayerInfo() { }

    public override void ReadImpl() {
        coins = ReadD();
        int count = ReadH();
        for (int i = 0; i < count; i++) {
            int smileId = ReadH();
            int smileCount = ReadH();
            smiles.Add(smileId, smileCount);
        }

        // Only a byte equal to 1 counts as unlocked; any other value reads as false.
        skinsUnlocked = ReadC() == 1;
        count = ReadH();
        for (int i = 0; i < count; i++) {
            int skinId = ReadH();
            int aliveTimeLeft = ReadD();
            skins.Add(skinId, aliveTimeLeft);
        }

        videosLeft = ReadC();
        massBoostLeft = ReadD();
        unionBoostLeft = ReadD();

        selectedSkin = ReadD();
        showMassLeft = ReadD();
        level = ReadD();
        exp = ReadQ();
        lastName = ReadUTF8();

        clanId = ReadD();
        clanPerms = ReadD();
    }

    public override void Process() {

        //Store for local use
        bool lastHaveClan = GameBoard.accInfo.haveClan;
        // The clan flag was captured before this refresh overwrites accInfo, which is what lets
        // the change from having a clan to having none be detected below.
        GameBoard.accInfo.RefreshWithPacket(this);
        //Update username in input field
        if(lastName != string.Empty) {
            SettingsManager.nick = lastName;
            GameStartPanel.instance.RefreshNick();
        }
        ShopPopup.RefreshCoins();
        SkinsManager.RefreshLocksFromPacket();
        if(lastHaveClan && !GameBoard.accInfo.haveClan) {
            MyClanInfo.DropClan();
            BasicEventSystem.FireEvent(BasicEvent.LEAVE_CLAN, null);
        }

        BasicEventSystem.FireEvent(BasicEvent.UPDATED_PLAYER_INFO, this);
    }
}
