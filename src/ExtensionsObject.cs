/// <summary>
/// Null tests that treat a destroyed UnityEngine.Object as null, as Unity's own == does.
/// </summary>
public static class ExtensionsObject
{
	public static bool NotNull<T>(this T obj)
	{
		object o = obj;
		UnityEngine.Object unityObject = o as UnityEngine.Object;
		if (!ReferenceEquals(unityObject, null))
		{
			return unityObject != null;
		}
		return o != null;
	}

	public static bool IsNull<T>(this T obj)
	{
		return !obj.NotNull();
	}
}
