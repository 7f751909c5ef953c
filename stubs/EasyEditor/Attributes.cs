// Stand-in for EasyEditor (inspector layout attributes). They only shape the Unity inspector, so at run time
// they are plain attributes holding their arguments.
using System;

namespace EasyEditor
{
    public enum MessageType { None, Info, Warning, Error }

    /// <summary>Shows the member only while field `id` equals `value`, or while `method` returns true.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class VisibilityAttribute : Attribute
    {
        public string id;
        public object value;
        public string method;

        public VisibilityAttribute() { }
        public VisibilityAttribute(string method) { this.method = method; }
        public VisibilityAttribute(string id, object value) { this.id = id; this.value = value; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorAttribute : Attribute
    {
        public string group;
        public int order;
        public string rendererType;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class MessageAttribute : Attribute
    {
        public string text;
        public MessageType messageType = MessageType.Info;
        public string method;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CommentAttribute : Attribute
    {
        public string comment;
        public CommentAttribute(string comment) { this.comment = comment; }
    }

    [AttributeUsage(AttributeTargets.All)] public class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class BeginHorizontalAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class EndHorizontalAttribute : Attribute { }
}
