/// <summary>
/// Decodes the outcome of a clan creation request and applies it. An error byte of 0 copies the
/// clan id and permissions into GameBoard.accInfo. Any other value, such as ERROR_TAG_BUSY, is
/// raised as CLAN_CREATE_ERROR and leaves the account unchanged.
/// </summary>
public class ClanCreateResult : Packet {
    public const int ERROR_TAG_BUSY = 1;
    public const int ERROR_WRONG_TAG = 2;
    public const int ERROR_WRONG_NAME = 3;
    public const int ERROR_UNKNOWN = 10;

    public int error;
    public int clanId;
    public int clanPerms;

    public ClanCreateResult()
        : base() {
    }

    public override void ReadImpl() {
        error = ReadC();
        clanId = ReadD();
        clanPerms = ReadD();
    }

    public override void Process() {
        if (error == 0) {
            GameBoard.accInfo.clanId = clanId;
            GameBoard.accInfo.clanPerms = clanPerms;
        } else {
            events.BasicEventSystem.FireEvent(events.BasicEvent.CLAN_CREATE_ERROR, error);
        }
    }
}
