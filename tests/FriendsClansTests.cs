/*
 * End-to-end tests of the friends window and the clan window. Each test starts a ServerProcess,
 * joins two GameClient processes to it and drives both through typed UI commands, then checks the
 * text of their screens and logs. The helpers run shared steps in a fixed order. MakeFriends and
 * JoinClan pass a chat message from one client to the other, so the receiver can open the sender's
 * nick popup. CreateClan fills in and submits the clan form. Every test ends by checking that
 * neither client log holds an exception.
 */
using System.Text.RegularExpressions;
using Tests.Support;

namespace Tests;

/// <summary>J14 friends window and J15 clans: two players on the stand-in server, driven by typed commands.</summary>
[Collection("processes")]
public class FriendsClansTests
{
    /// <summary>
    /// The caller owns both clients and must dispose them.
    /// </summary>
    static (GameClient, GameClient) Players(ServerProcess server)
    {
        var p1 = GameClient.Joined(server);
        return (p1, GameClient.Joined(server));
    }

    /// <summary>
    /// Pulls the "Welcome to room ..." text out of the first matching InfoMessage line. With no
    /// match, Groups[1].Value is an empty string, so callers get "" rather than an exception.
    /// </summary>
    static string Room(string screen) => Regex.Match(screen, @"InfoMessage: (Welcome to room .*)").Groups[1].Value;

    // p1 writes in the chat, p2 asks for friendship from the nick popup, p1 accepts.
    static void MakeFriends(GameClient p1, GameClient p2)
    {
        // The half-second wait lets the chat panel open before text is typed. p2 needs this
        // message on screen because its nick button is the way to reach p1's popup.
        p1.Run("click ChatOpenButton", "wait 0.5", "type ChatInput hello friend", "click ChatSendButton");
        p2.Do("click ChatOpenButton");
        p2.WaitFor("Message: hello friend");
        p2.Run("click NickButton", "click ChatAddFriendButton", "click SendFriendRequestButton", "click ChatCloseButton");
        // p1 only sees the accept button once the request has reached it through the server, so it
        // waits instead of clicking at once.
        p1.WaitFor("FriendRequestPanel/AcceptButton");
        p1.Run("click AcceptButton", "click ChatCloseButton");
    }

    // p2 picks the first team room in the server list and reconnects into it.
    static string MoveToTeamRoom(GameClient game)
    {
        // Clicking ServerLine(Clone) picks the first listed row. The room name is read once a "
        // Team " room welcome shows, so a caller can later check that following the friend lands
        // in that same room.
        game.Run("click TeamTab", "click ServerLine(Clone)", "click PlayButton");
        return Room(game.WaitFor(" Team "));
    }

    [Fact]
    public void FriendsWindowListsEditsFollowsAndDeletesAFriend()
    {
        using var server = ServerProcess.Start();
        var (p1, p2) = Players(server);
        using (p1) using (p2)
        {
            MakeFriends(p1, p2);
            // p2 moves to a team room so that its friend row on p1 has a server to show and to
            // follow.
            string room = MoveToTeamRoom(p2);
            p1.Do("click FriendsButton");
            string screen = p1.WaitFor("FriendLine(Clone)/Nick: Player");
            // The ServerButton line shows the friend's server, here server 1.
            Assert.Contains("FriendLine(Clone)/ServerButton/Server: 1:", screen);
            p1.Do("click OnlineFriendsTab");
            Assert.Contains("FriendLine(Clone)/Nick: Player", p1.Screen());
            // Tags the friend as Buddy, then clicks the friend's ServerButton from the all-friends
            // tab, which reconnects p1 into p2's room. WaitFor(room) returns once that welcome
            // appears.
            p1.Run("click Tag", "type TagInput Buddy", "click AllFriendsTab", "click ServerButton");
            Assert.Equal(room, Room(p1.WaitFor(room)));
            p1.Do("click FriendsButton");
            p1.WaitFor("FriendLine(Clone)/Tag: Buddy");
            // Deleting needs two taps. After the first tap and a 0.3 s wait, the row is still
            // listed; only the second tap removes it.
            p1.Run("click DeleteFriendButton", "wait 0.3");
            Assert.Contains("FriendLine(Clone)", p1.Screen());
            p1.Run("click DeleteFriendButton", "wait 0.5");
            Assert.DoesNotContain("FriendLine(Clone)", p1.Screen());
            // The deletion is two-sided: p2's friends window opens with no row for p1.
            p2.Do("click FriendsButton");
            p2.WaitFor("FriendsWindow/FriendsTitle");
            Assert.DoesNotContain("FriendLine(Clone)", p2.Screen());
            Assert.DoesNotContain("[Exception]", p1.Log + p2.Log);
        }
    }

    [Fact]
    public void OfflineFriendShowsNoServerAndItsRowJoinsNoRoom()
    {
        using var server = ServerProcess.Start();
        var (p1, p2) = Players(server);
        // p2 is disposed in an inner block, after its quit command, so it has left before p1
        // reopens the friends window.
        using (p1)
        {
            using (p2)
            {
                MakeFriends(p1, p2);
                MoveToTeamRoom(p2);
                p1.Do("click FriendsButton");
                p1.WaitFor("ServerButton/Server: 1:");
                p1.Do("click FriendsCloseButton");
                p2.Do("quit");
            }
            string room = Room(p1.Screen());
            p1.Do("click FriendsButton");
            string screen = p1.WaitFor("FriendLine(Clone)/Nick: Player");
            // With p2 gone, the row keeps its nick but shows no server, and the online tab lists
            // no one.
            Assert.DoesNotContain("ServerButton/Server", screen);
            p1.Run("click OnlineFriendsTab");
            Assert.DoesNotContain("FriendLine(Clone)", p1.Screen());
            // Clicking the offline friend's ServerButton and waiting 1.5 s leaves p1 in the
            // friends window and out of any team room.
            p1.Run("click AllFriendsTab", "click ServerButton", "wait 1.5");
            screen = p1.Screen();
            Assert.Contains("FriendsWindow/FriendsTitle", screen);
            Assert.DoesNotContain(" Team ", screen);
            Assert.DoesNotContain("[Exception]", p1.Log);
        }
    }

    /// <summary>
    /// Opens the clan window, fills in the name, the tag and a fixed description, then submits. The
    /// caller waits for the outcome, since this helper does not.
    /// </summary>
    static void CreateClan(GameClient game, string name, string tag)
    {
        game.Run("click ClanButton", "click ShowCreateFormButton", "type ClanNameInput " + name, "type ClanTagInput " + tag,
            "type ClanDescInput We eat.", "click CreateClanButton");
    }

    // With p1's clan window open on its new clan, p2 writes in the chat, p1 invites p2 from the nick popup
    // and p2 accepts.
    static void JoinClan(GameClient p1, GameClient p2)
    {
        p2.Run("click ChatOpenButton", "wait 0.5", "type ChatInput let me in", "click ChatSendButton");
        // p1 closes the clan window to reach the chat, where p2's message gives it the nick popup
        // with the invite button.
        p1.Run("click ClanCloseButton", "click ChatOpenButton");
        p1.WaitFor("Message: let me in");
        p1.Run("click NickButton", "click ChatInviteButton");
        // The clan invite arrives on the same request panel as a friend request.
        p2.WaitFor("FriendRequestPanel/AcceptButton");
        p2.Run("click AcceptButton", "click ChatCloseButton", "click ClanButton");
        // Both sides wait for the member count 2 of 20, so a caller can compare their clan pages
        // right after.
        p2.WaitFor("MyClanPage/ClanMembers: 2/20");
        p1.Run("click ChatCloseButton", "click ClanButton");
        p1.WaitFor("MyClanPage/ClanMembers: 2/20");
    }

    [Fact]
    public void ClanIsCreatedShownEditedJoinedLeftAndItsDissolveCancelled()
    {
        using var server = ServerProcess.Start();
        var (p1, p2) = Players(server);
        using (p1) using (p2)
        {
            p1.Do("click ClanButton");
            // A player without a clan sees the create page with its no-clan text.
            p1.WaitFor("CreateClanPage/NoClanText");
            p1.Do("click ClanCloseButton");
            CreateClan(p1, "The Cells", "CEL");
            p1.WaitFor("MyClanPage/ClanMembers: 1/20");
            JoinClan(p1, p2);
            string screen = p1.Screen();
            Assert.Contains("MyClanPage/ClanTag: CEL", screen);
            Assert.Contains("MyClanPage/ClanName: The Cells", screen);
            Assert.Contains("MyClanPage/ClanRating: 1K", screen);
            // There are two member rows, one for each player.
            Assert.Equal(2, Regex.Matches(screen, @"ClanMember\(Clone\)/Nick: Player").Count);
            // Clicking the description makes it editable. Typing the new text alone is enough for
            // p2 to see it; no further button is clicked.
            p1.Run("click ClanDescription", "type ClanDescriptionInput We eat a lot.");
            p2.WaitFor("MyClanPage/ClanDescription: We eat a lot.");
            // Only the founder sees the dissolve button.
            Assert.DoesNotContain("DissolveClanButton", p2.Screen());
            p2.Run("click LeaveClanButton", "click LeaveOkButton");
            p2.WaitFor("CreateClanPage/NoClanText");
            p1.WaitFor("MyClanPage/ClanMembers: 1/20");
            // Dissolving is not immediate: the page shows a countdown text and hides the dissolve
            // button until the cancel button restores it.
            p1.Run("click DissolveClanButton", "click DissolveOkButton");
            p1.WaitFor("DissolveText: Clan dissolves in");
            Assert.DoesNotContain("MyClanPage/DissolveClanButton", p1.Screen());
            p1.Do("click CancelDissolveButton");
            p1.WaitFor("MyClanPage/DissolveClanButton");
            Assert.DoesNotContain("DissolveText", p1.Screen());
            Assert.DoesNotContain("[Exception]", p1.Log + p2.Log);
        }
    }

    [Fact]
    public void TakenOrBadTagAndBadNameCreateNoClanAndAKickNeedsTwoTapsAndDismissesTheMember()
    {
        using var server = ServerProcess.Start();
        var (p1, p2) = Players(server);
        using (p1) using (p2)
        {
            // p1 holds the tag KIK, so p2's attempts below meet a taken tag.
            CreateClan(p1, "The Cells", "KIK");
            p1.WaitFor("MyClanPage/ClanTag: KIK");
            // Three refused forms: "kik", which differs from KIK only in case, a tag containing
            // "!", and a name that is too long. For each, p2 stays on the filled form with its tag
            // kept and no MyClanPage within 0.7 s; the window is then closed before the next try.
            foreach (var (name, tag) in new[] { ("Ours", "kik"), ("Ours", "a!"), ("A name far over the limit of letters", "FREE") })
            {
                CreateClan(p2, name, tag);
                p2.Do("wait 0.7");
                string screen = p2.Screen();
                Assert.Contains("CreateFormPage/ClanTagInput/Text: " + tag, screen);
                Assert.DoesNotContain("MyClanPage", screen);
                p2.Run("click ClanCloseButton", "wait 0.3");
            }
            JoinClan(p1, p2);
            // The first kick tap, followed by a 0.3 s wait, still leaves p2 a member. The second
            // tap dismisses p2 to the create page.
            p1.Run("click KickButton", "wait 0.3");
            Assert.Contains("MyClanPage/ClanMembers: 2/20", p2.Screen());
            p1.Do("click KickButton");
            p2.WaitFor("CreateClanPage/NoClanText");
            p1.WaitFor("MyClanPage/ClanMembers: 1/20");
            Assert.DoesNotContain("[Exception]", p1.Log + p2.Log);
        }
    }

    [Fact]
    public void ARestartedPlayerKnowsItsFriendsAndItsClanBeforeOpeningTheirWindows()
    {
        using var server = ServerProcess.Start();
        var (p1, p2) = Players(server);
        // p1's data folder is kept so that a new client can start from the same saved player.
        string folder;
        using (p1)
        {
            MakeFriends(p1, p2);
            CreateClan(p1, "The Cells", "RST");
            p1.WaitFor("MyClanPage/ClanTag: RST");
            folder = p1.DataFolder;
            p1.Do("quit");
        }
        // p2 spans both blocks, while p1 is replaced by again, a client started on p1's folder.
        using (p2)
        using (var again = GameClient.Joined(server, folder))
        {
            // p2 writes in the chat so that again can open p2's nick popup without first opening
            // the friends or clan windows.
            p2.Run("click ChatOpenButton", "wait 0.5", "type ChatInput hi again", "click ChatSendButton");
            again.Do("click ChatOpenButton");
            again.WaitFor("Message: hi again");
            again.Run("click NickButton", "wait 0.4");
            // The invite button shows that again already knows it has a clan.
            Assert.Contains("ChatPopup/ChatInviteButton", again.Screen());
            again.Run("click ChatAddFriendButton", "wait 0.5");
            // Tapping add friend opens no request popup, because p2 is already its friend.
            Assert.DoesNotContain("RequestFriendPopup", again.Screen());
            Assert.DoesNotContain("[Exception]", again.Log + p2.Log);
        }
    }
}
