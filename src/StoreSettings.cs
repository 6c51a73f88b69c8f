/*
 * Holds the product catalogue edited in the Unity inspector and looks up entries by their store
 * product id.
 */
using UnityEngine;
using System.Collections.Generic;
using HeavyDutyInspector;

public class StoreSettings : MonoBehaviour
{
	[ReorderableList(true)]
	public List<StoreItem> m_products;

	[System.Serializable]
	public class StoreItem
	{
		[SerializeField]
		private string m_id;
		public string Id
		{
			get { return m_id;}
		}

		[SerializeField]
		private string m_productId;
		[SerializeField]
		private string m_productIdGoogle;

		[SerializeField]
		private bool m_consumable;

		[SerializeField]
		private float m_basePrice = 0.99f;
		public float BasePrice
		{
			get{ return m_basePrice; }
		}

		public bool IsConsumable
		{
			get{ return m_consumable; }
		}

		/// <summary>
		/// Prefers the Google-specific id whenever it is non-empty and otherwise falls back to the
		/// generic id.
		/// </summary>
		public string ProductId
		{
			get
			{
				if (!string.IsNullOrEmpty(m_productIdGoogle))
				{
					return m_productIdGoogle;
				}

				return m_productId;
			}
		}
	}

	/// <summary>
	/// Linear scan that skips entries for which NotNull() is false and returns the first entry
	/// whose ProductId matches, or null when none match.
	/// </summary>
	public StoreItem GetStoreItemByProductId(string productId)
	{
		for (int j = 0; j < m_products.Count; j++) 
		{
			if (m_products[j].NotNull())
			{
				if (m_products[j].ProductId == productId)
				{
					return m_products[j];
				}
			}
		}

		return null;
	}
}
