// Stand-in for the HeavyDutyInspector editor attributes: markers only, they do nothing at run time (as in a player build).
using System;

namespace HeavyDutyInspector
{
	public enum CommentType
	{
		None,
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class CommentAttribute : Attribute
	{
		public CommentAttribute(string comment)
		{
		}

		public CommentAttribute(string comment, CommentType type, int order)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideConditionalAttribute : Attribute
	{
		public HideConditionalAttribute(string fieldName, int[] values)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class ReorderableListAttribute : Attribute
	{
		public ReorderableListAttribute()
		{
		}

		public ReorderableListAttribute(bool doubleClickToEdit)
		{
		}
	}
}
