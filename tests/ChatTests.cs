using System.Diagnostics;
using Tests.Support;

namespace Tests;

/// <summary>J12 chat and J13 friend and clan requests: two players on the stand-in servers.</summary>
[Collection("processes")]
public class ChatTests
{
    /// <summary>Starts two players one after the other, so the first is "Player 1" and the second "Player 2".</summary>
    static (GameClient, GameClient) TwoPlayers(ServerProcess server)
    {
        GameClient a = GameClient.Joined(server);
        return (a, GameClient.Joined(server));
    }

    static void OpenChat(GameClient client)
    {
        client.Do("click ChatOpenButton");
        client.WaitFor("ChatSendButton");
        // Messages typed before the "Connecting to chat" text clears could go out before the room
        // is joined, so OpenChat returns only once that text has gone.
        WaitGone(client, "Connecting to chat");
    }

    static void WaitGone(GameClient client, string text)
    {
        // At most 40 waits of 0.25 s, so up to 10 s of game time. If the text is still there, the
        // assertion below fails and shows the screen.
        for (int i = 0; i < 40 && client.Screen().Contains(text); i++)
            client.Do("wait 0.25");
        Assert.DoesNotContain(text, client.Screen());
    }

    /// <summary>
    /// Splitting on the text gives one more piece than there are matches. For example,
    /// "x/Message:a/Message:b" splits into 3 pieces, so the count is 2.
    /// </summary>
    static int Count(string screen, string text) => screen.Split(text).Length - 1;

    /// <summary>b clicks the first nick with a popup button and asks for friendship through the add friend popup.</summary>
    static void AddFriendFromChat(GameClient b)
    {
        b.Do("click ChatLine(Clone)/NickButton");
        b.Do("wait 0.4");
        b.Do("click ChatAddFriendButton");
        b.WaitFor("RequestFriendPopup/Candidate: Player 1");
        b.Do("click SendFriendRequestButton");
    }

    [Fact]
    public void MessagesAreTrimmedShortOnesIgnoredRoomsKeptApartAndCloseHidesThePanel()
    {
        using var server = ServerProcess.Start();
        var (a, b) = TwoPlayers(server);
        using (a)
        using (b)
        {
            OpenChat(a);
            OpenChat(b);
            // Once trimmed, this message is a single "x", which is too short to be sent. The Count
            // check below relies on it never reaching b.
            a.Do("type ChatInput  x ");
            a.Do("click ChatSendButton");
            // The spaces around the text are trimmed, so b shows exactly "hello there".
            a.Do("type ChatInput   hello there  ");
            a.Do("click ChatSendButton");
            string screen = b.WaitFor("ChatLine(Clone)/Message: hello there");
            Assert.Contains("ChatLine(Clone)/Nick: Player 1", screen);
            Assert.Equal(1, Count(screen, "/Message:"));
            // After sending, the sender's input field is empty, so its screen has no
            // ChatInput/Text line.
            Assert.DoesNotContain("ChatInput/Text", a.WaitFor("ChatLine(Clone)/Message: hello there"));

            // b in the ru room does not get the en line; back in en it comes with the room's history.
            b.Do("click RoomRu");
            // Switching rooms clears the shown lines before anything is sent in en.
            WaitGone(b, "/Message:");
            a.Do("type ChatInput only in en");
            a.Do("click ChatSendButton");
            a.WaitFor("Message: only in en");
            // This half second gives the en line time to arrive, so its absence from b's screen
            // means it was not delivered to the ru room.
            b.Do("wait 0.5");
            Assert.DoesNotContain("/Message:", b.Screen());
            b.Do("click RoomEn");
            screen = b.WaitFor("Message: only in en");
            Assert.Contains("Message: hello there", screen);

            a.Do("click ChatCloseButton");
            a.Do("wait 0.7");
            screen = a.Screen();
            Assert.Contains("ChatOpenButton", screen);
            Assert.DoesNotContain("ChatMain", screen);
            Assert.DoesNotContain("[Exception]", a.Log + b.Log);
        }
    }

    [Fact]
    public void NickPopupReportsAndAFriendRequestOverTcpIsAccepted()
    {
        using var server = ServerProcess.Start();
        var (a, b) = TwoPlayers(server);
        using (a)
        using (b)
        {
            OpenChat(a);
            OpenChat(b);
            a.Do("type ChatInput hello from a");
            a.Do("click ChatSendButton");
            b.WaitFor("Message: hello from a");
            // The test expects this click on a's own line to make Do throw
            // InvalidOperationException. Only other players' lines are clicked for the popup.
            Assert.Throws<InvalidOperationException>(() => a.Do("click ChatLine(Clone)/NickButton"));
            a.Do("click ChatCloseButton");

            b.Do("click ChatLine(Clone)/NickButton");
            string screen = b.WaitFor("ChatPopup/PopupNick: Player 1");
            // b has no clan yet, and the popup shows no invite button. The clan test below creates
            // a clan first and then gets the button.
            Assert.DoesNotContain("ChatInviteButton", screen);
            b.Do("wait 0.4");
            b.Do("click ChatReportButton");
            // The server logs the reporter's number, the reported player's number and nick, and
            // the reported message.
            Assert.NotNull(server.WaitForLine("chat report by 2 on 1 (Player 1): hello from a"));

            // a is out of the chat, so the request reaches it as a FriendRequest packet.
            AddFriendFromChat(b);
            screen = a.WaitFor("FriendRequestPanel/RequestTitle: Friend request");
            Assert.Contains("FriendRequestPanel/Requester: Player 2", screen);
            a.Do("click AcceptButton");
            // After a accepts, Player 1 shows up in b's friends list.
            b.Do("click FriendsButton");
            b.WaitFor("FriendLine(Clone)/Nick: Player 1");
            Assert.DoesNotContain("[Exception]", a.Log + b.Log);
        }
    }

    [Fact]
    public void ClanInviteKeepsThePanelBusyAndDeclinesLeaveBothApart()
    {
        using var server = ServerProcess.Start();
        var (a, b) = TwoPlayers(server);
        using (a)
        using (b)
        {
            // b founds a clan first, so that the nick popup offers the clan invite button used
            // below.
            b.Do("click ClanButton");
            b.Do("click ShowCreateFormButton");
            b.Do("type ClanNameInput Testers");
            b.Do("type ClanTagInput TST");
            b.Do("click CreateClanButton");
            b.WaitFor("ClanPage/MyClanPage/ClanTag: TST");
            b.Do("click ClanCloseButton");
            OpenChat(a);
            OpenChat(b);
            a.Do("type ChatInput hi");
            a.Do("click ChatSendButton");
            b.WaitFor("Message: hi");

            b.Do("click ChatLine(Clone)/NickButton");
            b.WaitFor("ChatPopup/ChatInviteButton");
            b.Do("wait 0.4");
            b.Do("click ChatInviteButton");
            b.WaitFor("Message: Invitation for clan membership sent");
            a.WaitFor("FriendRequestPanel/RequestTitle: Clan invitation");
            // The timing starts when the invite appears on a's screen. The wait further down uses
            // it to tell the request's own timer apart from the invite's.
            var sinceInvite = Stopwatch.StartNew();

            // A friend request while the invite is open is answered busy: the invite stays on screen.
            AddFriendFromChat(b);
            b.Do("wait 1");
            a.Do("wait 0.5");
            Assert.Contains("FriendRequestPanel/RequestTitle: Clan invitation", a.Screen());
            a.Do("click DeclineButton");
            WaitGone(a, "FriendRequestPanel");

            // The busy request is still pending: asked again, it opens, for its own 9 s (not the invite's).
            AddFriendFromChat(b);
            a.WaitFor("FriendRequestPanel/RequestTitle: Friend request");
            // The wait runs until 9.5 s after the invite appeared. For example, with 3.2 s elapsed
            // it waits 6.3 s. Math.Max stops the wait from going negative if more than 9.5 s have
            // passed. If the request had kept the invite's timer, it would be gone by now.
            a.Do($"wait {Math.Max(0, 9.5 - sinceInvite.Elapsed.TotalSeconds):F1}");
            Assert.Contains("FriendRequestPanel/RequestTitle: Friend request", a.Screen());
            a.Do("click DeclineButton");
            WaitGone(a, "FriendRequestPanel");

            a.Do("click ChatCloseButton");
            a.Do("click ClanButton");
            a.WaitFor("ClanWindow/ClanPage/CreateClanPage/NoClanText");
            a.Do("click ClanCloseButton");
            a.Do("click FriendsButton");
            a.WaitFor("FriendsWindow/FriendsTitle");
            a.Do("wait 0.5");
            // Both requests were declined, so a ends with no clan and an empty friends list.
            Assert.DoesNotContain("FriendLine", a.Screen());
            Assert.DoesNotContain("[Exception]", a.Log + b.Log);
        }
    }
}

/// <summary>J12 in the game built in this process, where two clicks can land in one frame.</summary>
[Collection("engine")]
public class ChatInProcessTests
{
    /// <summary>
    /// A command succeeds only if the player's reply ends with "[ok]". Any other reply fails the
    /// test at that command.
    /// </summary>
    static void Do(string command) => Assert.EndsWith("[ok]", UnityEngine.StandInPlayer.Execute(command));

    static string Screen() => UnityEngine.StandInPlayer.Execute("screen");

    [Fact]
    public void ARoomPickedWhileTheLastOneStillConnectsIsTheOnlyOneJoined()
    {
        Engine.Game();
        Do("click ChatOpenButton");
        // RunUntil is asserted true, so the test stops here if the chat never finishes connecting.
        Assert.True(Engine.RunUntil(() => !Screen().Contains("Connecting to chat")));
        Do("click RoomRu");
        Assert.True(Engine.RunUntil(() => !Screen().Contains("Connecting to chat")));
        Do("type ChatInput only in ru");
        Do("click ChatSendButton");
        Assert.True(Engine.RunUntil(() => Screen().Contains("Message: only in ru")));

        // Both room clicks run before any frame, while the ru join is still in progress. Only en
        // may end up joined.
        Do("click RoomRu");
        Do("click RoomEn");
        Assert.True(Engine.RunUntil(() => !Screen().Contains("Connecting to chat")));
        // The half second lets a late ru join or a disconnect show up before the screen is
        // captured.
        UnityEngine.StandInPlayer.Wait(0.5f);
        string screen = Screen();
        // The checks below look at the screen taken before the chat was closed.
        Do("click ChatCloseButton");
        UnityEngine.StandInPlayer.Wait(0.7f);
        Assert.DoesNotContain("Chat disconnected", screen);
        Assert.DoesNotContain("Message: only in ru", screen);
    }
}
