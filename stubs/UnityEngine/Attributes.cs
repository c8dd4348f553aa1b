// Stand-in for the Unity engine: the attributes the game's classes carry. RequireComponent is honoured by
// AddComponent and SerializeField by the serialized-field rule and Instantiate; the rest are editor hints.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed partial class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only this one-type constructor is given here; Unity's RequireComponent also takes two or
		/// three types, kept in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed partial class ContextMenu : Attribute
	{
		/// <summary>
		/// The item name is dropped in this stub, whereas Unity's ContextMenu keeps it in its
		/// menuItem field.
		/// </summary>
		public ContextMenu(string itemName) { }
	}

	public abstract partial class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class SpaceAttribute : PropertyAttribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class TextAreaAttribute : PropertyAttribute { }
}
