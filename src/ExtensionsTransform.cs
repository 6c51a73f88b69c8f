using UnityEngine;

/// <summary>
/// Setters for single parts of a transform, leaving the other parts as they are.
/// </summary>
public static class ExtensionsTransform
{
	public static void SetAbsolutePos2D(this Transform transform, Vector2 pos)
	{
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}

	public static void SetAbsolutePosY(this Transform transform, float y)
	{
		Vector3 pos = transform.position;
		pos.y = y;
		transform.position = pos;
	}

	public static void SetLocalPos2D(this Transform transform, Vector2 pos)
	{
		transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
	}

	public static void SetLocalPosX(this Transform transform, float x)
	{
		Vector3 pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}

	public static void SetLocalPosY(this Transform transform, float y)
	{
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}

	/// <summary>
	/// The same scale on all three axes.
	/// </summary>
	public static void SetLocalScale(this Transform transform, float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public static void SetLocalScale2D(this Transform transform, Vector2 scale)
	{
		transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
	}

	public static void SetLocalScaleY(this Transform transform, float y)
	{
		Vector3 scale = transform.localScale;
		scale.y = y;
		transform.localScale = scale;
	}

	/// <summary>
	/// The world rotation about z, in degrees.
	/// </summary>
	public static void SetAbsoluteRotZ(this Transform transform, float degrees)
	{
		transform.rotation = Quaternion.Euler(0f, 0f, degrees);
	}

	public static void SetLocalRotZ(this Transform transform, float degrees)
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, degrees);
	}

	/// <summary>
	/// This object and every object under it.
	/// </summary>
	public static void SetLayerOnAllChildren(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).SetLayerOnAllChildren(layer);
		}
	}

	public static void SetSortingLayerOnAllRenderers(this Transform transform, string sortingLayer)
	{
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].sortingLayerName = sortingLayer;
		}
	}

	public static void SetMaterialOnAllSpriteRenderers(this Transform transform, Material material)
	{
		SpriteRenderer[] renderers = transform.GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material = material;
		}
	}

	/// <summary>
	/// The first object of that name under this one, depth first; null if there is none.
	/// </summary>
	public static Transform FindChildRecursive(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindChildRecursive(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// GetComponentInChildren that also looks in inactive objects, as a prefab's may be.
	/// </summary>
	public static T GetComponentInChildrenPrefab<T>(this Transform transform) where T : Component
	{
		T[] components = transform.GetComponentsInChildren<T>(true);
		return components.Length > 0 ? components[0] : null;
	}
}
