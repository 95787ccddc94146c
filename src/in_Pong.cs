/// <summary>
/// Has no fields; Process only calls NetworkManager.Instance.Pong.
/// </summary>
class in_Pong : Packet {
    public in_Pong()
        : base() {
    }

    public override void Process() {
        NetworkManager.Instance.Pong();
    }
}
