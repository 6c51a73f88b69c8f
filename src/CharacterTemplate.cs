using System;
using UnityEngine;

/// <summary>
/// A character's data: a template prefab whose children hold its sprites ("body", "silhouette", the hat
/// pieces named by HatDefines.GetBaseId and its CharacterTemplateLimb limbs), with its tuning, effects,
/// sounds and prize bonus. The unlock bits are loaded into it by the Inventory (bit 0 unlocked, bit n
/// hat n).
/// </summary>
public class CharacterTemplate : EntityTemplateBase
{
	public enum OccurenceType
	{
		NORMAL,
		RARE,
		PREMIUM,
		SEASONAL
	}

	[SerializeField]
	private string m_displayName;
	[SerializeField]
	private OccurenceType m_occurence;
	[SerializeField]
	private bool m_isPlayable = true;

	/// <summary>
	/// The Id of the CharacterSet it belongs to.
	/// </summary>
	public string m_characterSet;

	[SerializeField]
	private Transform m_body;
	[SerializeField]
	private Transform m_silhouette;

	public Sprite m_spriteGrabbingArmRight;
	public Sprite m_spriteGrabbingArmLeft;
	public float m_collisionRadius = 1f;
	public Color m_shadowColour = new Color(0f, 0f, 0f, 0.5f);
	public float m_shadowScale = 1f;

	public string m_particlePersistent;
	public string m_particlePersistentPachinko;
	public bool m_despawnPersistentImmediately;
	public string m_particleImpactBig;
	public string m_particleImpactSmall;
	public string m_particleGrabNode;
	public string m_particleDeath;
	public string m_particleSling;
	public GibTemplate m_gibs;

	public string m_soundImpact;
	public string m_soundGrab;
	public string m_soundDie;
	public string m_soundSling;

	/// <summary>
	/// Camera shake per unit of impact speed, in hundredths; 0 for none.
	/// </summary>
	public float m_shakeOnImpact;
	public float m_chanceOfDeathPhotoTrigger;
	public float m_chanceOfPhotoTrigger;

	/// <summary>
	/// What winning this template as a prize gives besides (or instead of) the character. COINS gives
	/// nothing extra.
	/// </summary>
	public NonCharacterPrizes m_prizeBonus;
	public int m_prizeBonusCount;
	/// <summary>
	/// The theme Id for a THEME bonus.
	/// </summary>
	public string m_prizeBonusId;
	public string m_prizeBonusDescription;

	[NonSerialized]
	private int m_unlockBits;
	[NonSerialized]
	private CharacterTemplateLimb[] m_limbs;

	public string DisplayName { get { return m_displayName; } }
	public OccurenceType Occurence { get { return m_occurence; } }
	public bool IsRare { get { return m_occurence == OccurenceType.RARE; } }
	public bool IsNormal { get { return m_occurence == OccurenceType.NORMAL; } }
	public bool IsPlayable { get { return m_isPlayable; } }

	/// <summary>
	/// Null when the prefab has none; the character then uses its default physics.
	/// </summary>
	public CharacterPhysicsTemplate Physics { get { return GetComponent<CharacterPhysicsTemplate>(); } }

	public SpriteTemplate Body { get { return new SpriteTemplate(m_body); } }
	public SpriteTemplate Silhouette { get { return new SpriteTemplate(m_silhouette); } }

	private CharacterTemplateLimb[] Limbs
	{
		get
		{
			if (m_limbs == null)
			{
				m_limbs = GetComponentsInChildren<CharacterTemplateLimb>(true);
			}
			return m_limbs;
		}
	}

	/// <summary>
	/// Every limb of the prefab, hat limbs included.
	/// </summary>
	public int NumLimbs { get { return Limbs.Length; } }

	public CharacterTemplateLimb GetLimb(int index)
	{
		return Limbs[index];
	}

	/// <summary>
	/// Not valid when the character has no such hat.
	/// </summary>
	public SpriteTemplate GetHatTemplate(HatDefines.HatId hat)
	{
		if (hat == HatDefines.HatId.NONE)
		{
			return new SpriteTemplate(null);
		}
		return new SpriteTemplate(transform.FindChildRecursive(HatDefines.GetBaseId(hat)));
	}

	/// <summary>
	/// The extra limb worn with the hat; null for none.
	/// </summary>
	public CharacterTemplateLimb GetHatLimb(HatDefines.HatId hat)
	{
		if (hat == HatDefines.HatId.NONE)
		{
			return null;
		}
		string limbId = HatDefines.GetLimbId(hat);
		for (int i = 0; i < Limbs.Length; i++)
		{
			if (Limbs[i].m_isHat && Limbs[i].name == limbId)
			{
				return Limbs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Wearing no hat is always supported.
	/// </summary>
	public bool HasHatSupport(HatDefines.HatId hat)
	{
		return hat == HatDefines.HatId.NONE || GetHatTemplate(hat).IsValid;
	}

	public bool HasGotHat(HatDefines.HatId hat)
	{
		return HatDefines.HasHatBit(m_unlockBits, hat);
	}

	public bool IsUnlocked()
	{
		return HatDefines.HasHatBit(m_unlockBits, HatDefines.HatId.NONE);
	}

	public int GetUnlockBits()
	{
		return m_unlockBits;
	}

	public void SetUnlockBits(int bits)
	{
		m_unlockBits = bits;
	}

	public void AddUnlockBits(int bits)
	{
		m_unlockBits |= bits;
	}

	public void ClearUnlocks()
	{
		m_unlockBits = 0;
	}

	/// <summary>
	/// The unlock bit and the bit of every hat the character can wear.
	/// </summary>
	public int GetSupportedUnlockBits()
	{
		int bits = 0;
		for (int i = 0; i < (int)HatDefines.HatId.TOTAL; i++)
		{
			if (HasHatSupport((HatDefines.HatId)i))
			{
				HatDefines.AddHatBit(ref bits, (HatDefines.HatId)i);
			}
		}
		return bits;
	}
}
