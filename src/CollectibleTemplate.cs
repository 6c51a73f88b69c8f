/*
 * Inspector-edited data for one kind of collectible: its visuals, currency and value, effects and
 * sound. Collectible reads it at InitTemplate time and when collected.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CollectibleTemplate : EntityTemplateBase 
{
	public Sprite[] m_sprite;
	public Sprite m_uiSprite;

	public Collectible.Currency m_currency;


	[HeavyDutyInspector.HideConditional("m_currency", new int[] {(int)Collectible.Currency.HAT})]
	public HatDefines.HatId m_seasonalHat;

	public RuntimeAnimatorController m_animation;
	public float m_spriteScale = 1.0f;
	public bool m_beams = false;

	[SerializeField]
	public bool m_onePerRound = false;

	/// <summary>
	/// Names of the particle and sound group used on pickup.
	/// </summary>
	public string m_collectParticle = "explosion";
	public int m_value = 1;
	public bool m_useMoveParameters = true;

	public string m_persistantParticle = null;

	[SoundGroup]
	public string m_soundCollect = "gameCoinCollect";

	public float m_beamsScale = 1.0f;

	/// <summary>
	/// Picks a random sprite on each call, so repeated calls can return different sprites. Returns
	/// null when the array is empty.
	/// </summary>
	internal Sprite GetSprite()
	{
		Sprite s = null;
		if (m_sprite.Length>0)
		{
			s = m_sprite[Random.Range(0, m_sprite.Length)];
		}
		return s;
	}
}
