// Plain stand-in for SharpSerializer (Polenter.Serialization), written for this project.
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using WindowsPhone;

namespace Polenter.Serialization
{
    /// <summary>Writes an object graph as its type name plus JSON text and reads it back as the same type.</summary>
    public sealed class SharpSerializer
    {
        /// <summary>The binary flag is accepted; the stand-in always writes the same text form.</summary>
        public SharpSerializer(bool binarySerialization) { }

        public void Serialize(object data, Stream stream)
        {
            var node = TypedJson.ToNode(data);
            var bytes = Encoding.UTF8.GetBytes(node == null ? "null" : node.ToJsonString());
            stream.Write(bytes, 0, bytes.Length);
        }

        public object Deserialize(Stream stream) => TypedJson.FromNode(JsonNode.Parse(stream));
    }
}
