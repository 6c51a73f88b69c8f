/*
 * Holds per-character physics tuning values set in the Unity inspector: gravity, drag, jump power,
 * inertia, mass, stretch, squash and wobble. It has no methods, so the code that reads these
 * fields decides how they apply.
 */
using UnityEngine;
using HeavyDutyInspector;

public class CharacterPhysicsTemplate : MonoBehaviour {
  [SerializeField]
  [Comment("Not implemented")]
  public float m_dragFlight;
  [SerializeField]
  public PhysicsMaterial2D m_physicsMat;
  [SerializeField]
  public float m_gravity = 1f;
  [SerializeField]
  public float m_dragConnected = 1f;
  [SerializeField]
  public float m_dragGrabbing = 1f;
  [SerializeField]
  public float m_jumpPower = 1f;
  [SerializeField]
  public float m_inertia = 1f;
  [SerializeField]
  public float m_stretchInFlight = 1f;
  [SerializeField]
  public float m_stretchGrabbed = 1f;
  [SerializeField]
  public float m_squashImpact = 1f;
  [SerializeField]
  public float m_wobbleSpeed = 0.5f;
  [SerializeField]
  public float m_wobbleDampening = 0.9f;

  [SerializeField]
  public float m_mass = 1f;
}
