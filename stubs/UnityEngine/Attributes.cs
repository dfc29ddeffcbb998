// Stand-in for the Unity engine (UnityEngine): inspector and component attributes.
using System;

namespace UnityEngine;

/// <summary>
/// Drops the text, which Unity shows in the inspector.
/// </summary>
public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public sealed class HideInInspector : Attribute { }
public sealed class SerializeField : Attribute { }
public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public readonly Type m_Type0;
    public RequireComponent(Type type) { m_Type0 = type; }
}
