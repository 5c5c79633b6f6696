// Stand-in for the Odin inspector attributes (Sirenix.OdinInspector): inspector-only markers that keep the
// arguments the scripts pass; nothing reads them at run time.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Each enum holds only the values the scripts pass; Odin's own enums have more, such as
    /// ButtonSizes.Small, InfoMessageType.Error and InlineEditorModes.GUIOnly.
    /// </summary>
    public enum ButtonSizes { Medium }
    public enum InfoMessageType { Warning }
    public enum InlineEditorModes { SmallPreview, LargePreview }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        /// <summary>
        /// This stub has only this two-argument constructor, while Odin's ButtonAttribute also has
        /// a parameterless one.
        /// </summary>
        public ButtonAttribute(string name, ButtonSizes buttonSize) { Name = name; ButtonSize = buttonSize; }
        public string Name { get; }
        public ButtonSizes ButtonSize { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string memberName, bool animate) { MemberName = memberName; Animate = animate; }
        public string MemberName { get; }
        public bool Animate { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideLabelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title) { Title = title; }
        public string Title { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType) { Message = message; InfoMessageType = infoMessageType; }
        public string Message { get; }
        public InfoMessageType InfoMessageType { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName) { GroupName = groupName; }
        public string GroupName { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group, float width) { GroupName = group; Width = width; }
        public string GroupName { get; }
        public float Width { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class InlineEditorAttribute : Attribute
    {
        public InlineEditorAttribute(InlineEditorModes inlineEditorMode) { InlineEditorMode = inlineEditorMode; }
        public InlineEditorModes InlineEditorMode { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ListDrawerSettingsAttribute : Attribute
    {
        public bool ShowIndexLabels { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DisplayAsStringAttribute : Attribute { }
}
