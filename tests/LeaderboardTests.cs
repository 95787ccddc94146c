/*
 * Tests the in-game leaderboard with two GameClient processes on one ServerProcess. It covers
 * ranking by mass, a friend request sent from a row, and a row left empty after its player leaves.
 * Each client is driven by typed commands and checked through its screen text and log.
 */
using Tests.Support;

namespace Tests;

/// <summary>J09: the leaderboard ranks the room's players by mass, and a row asks its player for friendship.</summary>
[Collection("processes")]
public class LeaderboardTests
{
    [Fact]
    public void RowsRankByMassAndARowClickSendsAFriendRequest()
    {
        using var server = ServerProcess.Start();
        using var alice = GameClient.Joined(server);
        using var bob = GameClient.Joined(server);
        // Bob buys the mass boost first, so he starts heavier than Alice and ranks above her.
        bob.Do("click ShopButton");
        bob.Do("click BoostsTab");
        bob.Do("click BuyMassBoostButton");
        bob.WaitFor("MassBoost/Info/Time: 1h");
        bob.Do("click ShopCloseButton");
        // Alice plays first and leaves the centre, where Bob, heavier by the boost, then starts.
        alice.Do("type NickInput Alice");
        alice.Do("click PlayButton");
        alice.WaitFor("Canvas/SplitButton");
        // Alice drags the joystick away and waits 1 s, so Bob starts away from her.
        alice.Do("drag JoystickArea 300 0");
        alice.Do("wait 1");
        bob.Do("type NickInput Bob");
        bob.Do("click PlayButton");
        string screen = alice.WaitFor("Place1: 1. Bob");
        Assert.Contains("Place2: 2. Alice", screen);
        // The third row has nothing after its place number, since only two players are playing.
        Assert.Contains("Place3: 3. \n", screen);

        alice.Do("click Place1");
        alice.Do("wait 0.5");
        // The add friend button comes from the row popup. The request popup is prefilled with Bob
        // as both candidate and tag.
        alice.Do("click LeaderboardAddFriendButton");
        screen = alice.WaitFor("RequestFriendPopup/Candidate: Bob");
        Assert.Contains("RequestFriendPopup/FriendTagInput/Text: Bob", screen);
        alice.Do("click SendFriendRequestButton");
        alice.Do("wait 0.5");
        screen = alice.Screen();
        Assert.DoesNotContain("RequestFriendPopup", screen);
        // After sending, the popup and the button are gone, and Bob receives the request.
        Assert.DoesNotContain("LeaderboardAddFriendButton", screen);
        screen = bob.WaitFor("FriendRequestPanel/Requester: Alice");
        Assert.Contains("FriendRequestPanel/AcceptButton", screen);
        Assert.DoesNotContain("[Exception]", alice.Log + bob.Log);
    }

    [Fact]
    public void ARowEmptiedByAReconnectNoLongerActsAsItsOldPlayer()
    {
        using var server = ServerProcess.Start();
        using var alice = GameClient.Joined(server);
        using (var bob = GameClient.Joined(server))
        {
            bob.Do("type NickInput Bob");
            bob.Do("click PlayButton");
            alice.WaitFor("Place1: 1. Bob");
            // Alice leaves for the team room before Bob quits, so she comes back to an FFA room
            // whose first row is empty.
            alice.Run("click TeamTab", "click ServerLine(Clone)", "click PlayButton");
            alice.WaitFor("Welcome to room en Team 1");
            bob.Do("quit");
        }
        alice.Run("click FFATab", "click ServerLine(Clone)", "click PlayButton");
        alice.WaitFor("Welcome to room en FFA 1");
        alice.WaitFor("Place1: 1. \n");
        alice.Do("click Place1");
        alice.Do("wait 0.5");
        // The emptied row no longer offers to befriend Bob.
        Assert.DoesNotContain("LeaderboardAddFriendButton", alice.Screen());
        Assert.DoesNotContain("[Exception]", alice.Log);
    }
}
