using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetworkRulesTests
{
    /// <summary>
    /// The reader is built from the writer's bytes, so each round trip reads exactly what Serialize
    /// or OnSerialize wrote.
    /// </summary>
    static NetworkReader ReaderOf(NetworkWriter writer)
    {
        return new NetworkReader(writer.ToArray());
    }

    [Fact]
    public void PlayerPrefabMsgSurvivesWriteAndReadWithNegativeControllerId()
    {
        NetworkWriter writer = new NetworkWriter();
        // A negative controller id and a non-ASCII name both have to come back unchanged.
        new MsgTypes.PlayerPrefabMsg { username = "Zoë Cell", controllerID = -1, prefabIndex = 5 }.Serialize(writer);

        MsgTypes.PlayerPrefabMsg read = new NetworkMessage { reader = ReaderOf(writer) }.ReadMessage<MsgTypes.PlayerPrefabMsg>();

        Assert.Equal("Zoë Cell", read.username);
        Assert.Equal(-1, read.controllerID);
        Assert.Equal(5, read.prefabIndex);
    }

    [Fact]
    public void ObjectiveHealthTravelsInFullAndDeltaUpdatesAndACleanDeltaLeavesItAlone()
    {
        Engine.Reset();
        ObjectiveBehavior server = new GameObject("Objective").AddComponent<ObjectiveBehavior>();
        ObjectiveBehavior client = new GameObject("Objective copy").AddComponent<ObjectiveBehavior>();
        server.maxHealth = 100f;
        server.health = 40f;

        NetworkWriter full = new NetworkWriter();
        Assert.True(server.OnSerialize(full, true));
        client.OnDeserialize(ReaderOf(full), true);
        Assert.Equal(40f, client.health);

        // Shot with true heals, so 40 becomes 45. The delta below has to carry that change.
        server.Shot(5f, true);
        NetworkWriter delta = new NetworkWriter();
        Assert.True(server.OnSerialize(delta, false));
        client.OnDeserialize(ReaderOf(delta), false);
        Assert.Equal(45f, client.health);

        // This object is never shot, so nothing is dirty. Its delta reports false, and reading it
        // must leave the client at 45.
        ObjectiveBehavior untouched = new GameObject("Untouched").AddComponent<ObjectiveBehavior>();
        untouched.health = 90f;
        NetworkWriter clean = new NetworkWriter();
        Assert.False(untouched.OnSerialize(clean, false));
        client.OnDeserialize(ReaderOf(clean), false);
        Assert.Equal(45f, client.health);
    }
}
