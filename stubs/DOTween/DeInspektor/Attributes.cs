// Stand-in for the outside inspector add-on's attributes (DG.DeInspektor.Attributes): they exist and do nothing more.
using System;

namespace DG.DeInspektor.Attributes
{
    public enum DePosition { HDefault, HExtended, HLeft, HCenter, HRight, HHalfLeft, HHalfRight, HThirdLeft, HThirdMiddle, HThirdRight }
    public enum ConditionalBehaviour { Disable, Hide }
    public enum Condition { IsNotNullOrEmpty, IsNullOrEmpty, IsTrue, IsFalse, Is, IsNot, NotOptional }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class DeHeaderAttribute : Attribute
    {
        /// <summary>
        /// Every constructor in this stub keeps none of its arguments, so the text, position,
        /// target, method name or condition cannot be read back from the attribute. DeInspektor's
        /// own attributes keep them in fields that its inspector reads when it draws the field.
        /// </summary>
        public DeHeaderAttribute(string text) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class DeCommentAttribute : Attribute
    {
        public DeCommentAttribute(string text) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class DeDividerAttribute : Attribute
    {
        public DeDividerAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class DeButtonAttribute : Attribute
    {
        public DeButtonAttribute(string text, DePosition position, Type targetType, string methodName, params object[] parameters) { }
        public DeButtonAttribute(string text, Type targetType, string methodName, params object[] parameters) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class DeMethodButtonAttribute : Attribute
    {
        public DeMethodButtonAttribute() { }
        public DeMethodButtonAttribute(string text) { }
        public DeMethodButtonAttribute(string text, int order, params object[] parameters) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class DeConditionalAttribute : Attribute
    {
        public DeConditionalAttribute(string fieldName, bool value, ConditionalBehaviour behaviour = ConditionalBehaviour.Disable) { }
        public DeConditionalAttribute(string fieldName, string value, ConditionalBehaviour behaviour = ConditionalBehaviour.Disable) { }
        public DeConditionalAttribute(string fieldName, float value, ConditionalBehaviour behaviour = ConditionalBehaviour.Disable) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DeDisabledAttribute : Attribute
    {
        public DeDisabledAttribute() { }
        public DeDisabledAttribute(string disabledFieldName, Condition condition = Condition.IsTrue) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DeBeginGroupAttribute : Attribute
    {
        public DeBeginGroupAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DeEndGroupAttribute : Attribute
    {
        public DeEndGroupAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DeToggleButtonAttribute : Attribute
    {
        public string offText;
        public DeToggleButtonAttribute(string text) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DeComponentDescriptionAttribute : Attribute
    {
        public DeComponentDescriptionAttribute(string text) { }
    }
}

// The program also names this namespace (an older place of the same attributes); it only has to exist.
namespace DeInspektor.Attributes
{
    internal static class NamespaceMarker { }
}
