/*
 * Has no payload; if the player still has a clan, Process clears it from accInfo and MyClanInfo
 * and raises LEAVE_CLAN, and otherwise does nothing.
 */
using events;

public class DismissedFromClan : Packet {
    public DismissedFromClan()
        : base() {
    }

    public override void ReadImpl() {}

    public override void Process() {
        if(GameBoard.accInfo.haveClan) {
            GameBoard.accInfo.ResetClan();
            MyClanInfo.DropClan();
            BasicEventSystem.FireEvent(BasicEvent.LEAVE_CLAN, null);
        }
    }
}
