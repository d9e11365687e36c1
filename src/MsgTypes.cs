/*
 * Holds the message id and the payload that let server and client agree on which player prefab to
 * spawn and under which name.
 */
using UnityEngine.Networking;

public class MsgTypes
{
    public const short PlayerPrefab = 48;

    public class PlayerPrefabMsg : MessageBase
    {
        public string username;
        public short controllerID;
        public short prefabIndex;

        /// <summary>
        /// The field order must match Deserialize; a negative short still round-trips, because the
        /// uint cast keeps its bits and the short cast restores them.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)controllerID);
            writer.WritePackedUInt32((uint)prefabIndex);
            writer.Write(username);
        }

        public override void Deserialize(NetworkReader reader)
        {
            controllerID = (short)reader.ReadPackedUInt32();
            prefabIndex = (short)reader.ReadPackedUInt32();
            username = reader.ReadString();
        }
    }
}
