/*
 * Attributes for marking serialized fields. Each derives from Unity's PropertyAttribute, so Unity
 * can pass the tagged field to a property drawer registered for that attribute type. Some carry
 * only their type; others carry settings that a drawer reads back.
 */
using UnityEngine;

public class HelpBoxAttribute : PropertyAttribute
{
    public readonly string Text;
    /// <summary>
    /// Stays -1 when the one-argument constructor is used.
    /// </summary>
    public readonly int Height = -1;
    public HelpBoxAttribute(string text)
    {
        Text = text;
    }
    public HelpBoxAttribute(string text, int height)
    {
        this.Text = text; this.Height = height;
    }
}
public class LayerAttribute : PropertyAttribute
{
}
public class LineAttribute : PropertyAttribute
{
}
public class MoreInfoAttribute : PropertyAttribute
{
    public readonly bool isShowTags;
    public readonly bool isShowAttributes;
    /// <summary>
    /// True when either flag is set, so (true, false) gives true.
    /// </summary>
    public bool IsShowCustomData => isShowTags || isShowAttributes;
    public MoreInfoAttribute(bool isShowTags_ = false, bool isShowAttributes_ = false)
    {
        isShowTags = isShowTags_;
        isShowAttributes = isShowAttributes_;
    }
}
public class ReadOnlyAttribute : PropertyAttribute
{
    public bool isVisibleAtRuntimeOnly;
    public ReadOnlyAttribute(bool isVisibleAtRuntimeOnly_ = false)
    {
        isVisibleAtRuntimeOnly = isVisibleAtRuntimeOnly_;
    }
}
public class TooltipIconAttribute : PropertyAttribute
{
}
