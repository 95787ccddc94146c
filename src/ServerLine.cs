/*
 * Shows one server room in the list and reports clicks to ServersListPanel. Setup copies a room's
 * identity and draws its flag, a translated label and a highlight when the client is connected to
 * that room. RefreshConnected recomputes that highlight from ServersHolder and returns whether the
 * room is the connected one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ServerLine : MonoBehaviour, IPointerClickHandler
{
    public int roomId;
    public int serverId;
    public ClusterType Cluster;
    public RoomType roomtype;
    public Image Flag;
    public Text text;
    public Color SelectedColor;
    public Color DefaultColor;

    public void OnPointerClick(PointerEventData pointer)
    {
        ServersListPanel.Instance.SelectServer(this);
    }

    void OnValidate(){
        // In the editor, changing the cluster in the inspector updates the flag preview. At
        // runtime Setup sets the flag instead.
        if(!Application.isPlaying){
            Flag.sprite = FlagCache.GetFlagWithoutBorder(Cluster);
        }
    }
    public void Setup(RoomEntry room)
    {
        serverId = room.serverId;
        Cluster = room.cluster;
        roomId = room.id;
        roomtype = (RoomType) room.roomType;
        Flag.sprite = FlagCache.GetFlagWithoutBorder(Cluster);
        text.text = string.Format(TranslationManager.GetTranslation("@Servers_Room"), room.serverId, room.index, room.online);
        GetComponent<Image>().color = room.IsConnectedTo() ? SelectedColor : DefaultColor;
    }
    public bool RefreshConnected()
    {
        var connected = IsConnectedTo();
        GetComponent<Image>().color = connected ? SelectedColor : DefaultColor;
        return connected;
    }

    public bool IsConnectedTo()
    {
        // A room matches only when the cluster, the server id and the room id all equal the
        // connected ones.
        return Cluster == ServersHolder.ConnectedCluster
               && serverId == ServersHolder.ConnectedServer
               && roomId == ServersHolder.ConnectedRoom;
    }

    [System.Serializable]
    public class FlagInfo
    {
        public ClusterType cluster;
        public Sprite image;
    }
}
