// Stand-in for the Vexe inspector framework: the BaseBehaviour/BaseScriptableObject bases, its inspector
// attributes (markers that keep the arguments the scripts pass) and the Foreach collection extension.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    public abstract class BaseBehaviour : MonoBehaviour { }
    public abstract class BaseScriptableObject : ScriptableObject { }

    [Flags] public enum Seq { LineNumbers = 1, Filter = 2 }
    [Flags] public enum Dict { HorizontalPairs = 1 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class ShowAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayAttribute : Attribute
    {
        public DisplayAttribute(Seq seqOpt) { SeqOpt = seqOpt; }
        public DisplayAttribute(Dict dictOpt) { DictOpt = dictOpt; }
        public Seq SeqOpt { get; }
        public Dict DictOpt { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class WhitespaceAttribute : Attribute
    {
        public float Left { get; set; }
    }

    /// <summary>Applies the named attributes of the member to each item of a sequence.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PerItemAttribute : Attribute
    {
        public PerItemAttribute(params string[] explicitAttributes) { ExplicitAttributes = explicitAttributes; }
        public string[] ExplicitAttributes { get; }
    }

    /// <summary>Applies the attributes of the member to each value of a dictionary.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PerValueAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text) { Text = text; }
        public string Text { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class iSliderAttribute : Attribute
    {
        public iSliderAttribute(int left, int right) { Left = left; Right = right; }
        public int Left { get; }
        public int Right { get; }
    }
}

namespace Vexe.Runtime.Extensions
{
    public static class EnumerableExtensions
    {
        public static void Foreach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
