// Stand-in for Unity's engine: the inspector attributes the game uses (SerializeField, Header).
using System;

namespace UnityEngine
{
    /// <summary>Marks a non-public field as serialized (Instantiate copies it).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
