// Stand-in for HeavyDutyInspector.Keyword: the serializable base of string keys chosen in the editor; at run time it only holds its key.
using System;
using UnityEngine;

namespace HeavyDutyInspector
{
	[Serializable]
	public class Keyword
	{
		[SerializeField]
		protected string _key;

		public Keyword()
		{
		}

		public Keyword(string key)
		{
			_key = key;
		}
	}
}
