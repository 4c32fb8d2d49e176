// Stand-in for the Unity engine's UNET networking (UnityEngine.Networking), with only the members
// src/ calls. Nothing crosses a network: a client keeps what it sends for the host to deliver.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    public class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Write(string value) => writer.Write(value ?? string.Empty);

        public byte[] ToArray()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public string ReadString() => reader.ReadString();
    }

    public class NetworkClient
    {
        public static readonly List<NetworkClient> allClients = new List<NetworkClient>();
        public readonly List<(short msgType, byte[] bytes)> sent = new List<(short msgType, byte[] bytes)>();

        public NetworkClient()
        {
            allClients.Add(this);
        }

        /// <summary>
        /// Always returns true and keeps the bytes in sent, even with no connection. UNET's
        /// NetworkClient returns false when it is not connected.
        /// </summary>
        public bool Send(short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            sent.Add((msgType, writer.ToArray()));
            return true;
        }
    }

    public static class NetworkSystem
    {
        public class EmptyMessage : MessageBase
        {
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
    }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset
    {
    }
}
