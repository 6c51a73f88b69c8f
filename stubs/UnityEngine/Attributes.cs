// Stand-in for the UnityEngine attributes the scripts carry (SerializeField and the inspector ones): markers only.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
