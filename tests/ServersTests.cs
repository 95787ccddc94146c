/*
 * Checks ServersHolder inside the engine process. Refresh reads the clusters from parsed JSON;
 * SelectCluster and GetServerToConnect then pick a cluster and a server, using SettingsManager's
 * desired cluster and server as input.
 */
using Tests.Support;
using UnityEngine;

namespace Tests;

/// <summary>ServersHolder reads the server list's clusters and picks where to connect.</summary>
[Collection("engine")]
public class ServersTests
{
    /// <summary>
    /// Three clusters: en has one server holding a type 0 and a type 1 room, EU has two servers,
    /// and xx has none.
    /// </summary>
    const string Config = @"{""clusters"":{
        ""en"":{""online"":3,""servers"":[{""server_id"":1,""protocol"":19,""ip"":""127.0.0.1"",""port"":1000,""rooms"":[{""id"":1,""index"":1,""type"":0},{""id"":2,""index"":1,""type"":1}]}]},
        ""EU"":{""online"":5,""servers"":[{""server_id"":4,""protocol"":19,""ip"":""127.0.0.2"",""port"":2000,""rooms"":[{""id"":5,""index"":1,""type"":0}]},
                                        {""server_id"":6,""protocol"":20,""ip"":""127.0.0.3"",""port"":3000,""rooms"":[]}]},
        ""xx"":{""online"":1,""servers"":[]}}}";

    [Fact]
    public void RefreshKeepsKnownClustersAndPicksTheDesiredOneElseEu()
    {
        Engine.Ensure();
        ServersHolder.Refresh(SimpleJSON.JSON.Parse(Config));
        // xx is dropped and EU is stored as ClusterType.eu, leaving two clusters. The two FFA
        // rooms are the type 0 rooms, one in en and one in EU.
        Assert.Equal(2, ServersHolder.ClusterCount());
        Assert.Equal(2, ServersHolder.GetRoomsCount(RoomType.FFA));
        // Only one of EU's two servers is kept; the pick below shows it is the one on port 2000.
        Assert.Single(ServersHolder.clusters[ClusterType.eu].servers);

        SettingsManager.desiredCluster = ClusterType.en;
        SettingsManager.desiredServer = 1;
        Assert.Equal(ClusterType.en, ServersHolder.SelectCluster().cluster);
        Assert.Equal(1000, ServersHolder.GetServerToConnect().port);

        // ru is not in the list, so the pick falls back to eu.
        SettingsManager.desiredCluster = ClusterType.ru;
        Assert.Equal(ClusterType.eu, ServersHolder.SelectCluster().cluster);
        Assert.Equal(2000, ServersHolder.GetServerToConnect().port);
    }
}
