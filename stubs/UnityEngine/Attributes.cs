// Stand-in for the engine's script attributes (SerializeField, RequireComponent, ExecuteInEditMode) (UnityEngine), written for this project's callers.
using System;

namespace UnityEngine
{
	// Instantiate and the prefab loader copy/set non-public fields marked with this.
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	// AddComponent adds the named component first when the GameObject lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_type;

		public RequireComponent(Type requiredComponent)
		{
			m_type = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
