/*
 * Passes itself to ChatWindow.JoinRoom when clicked. The room field names the cluster.
 */
using UnityEngine;

public class ChatRoomSelector : MonoBehaviour
{
    public ClusterType room;

    public void Clicked()
    {
        ChatWindow.JoinRoom(this);
    }
}
