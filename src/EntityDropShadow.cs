/*
 * Places a shadow under the parent Character each frame, or under a set object when no live
 * character exists.
 */
using UnityEngine;

public class EntityDropShadow : MonoBehaviour
{
    [SerializeField]
    private Transform m_object;
    private Character m_player;

    private void Awake()
    {
        m_player = GetComponentInParent<Character>();
    }

    private void Update()
    {
        if(m_player.NotNullOrDespawned())
        {
            // With a live character, the offset is scaled by 1.6 and the size follows its shadow
            // scale. Otherwise the scale is left as it was.
            transform.SetAbsolutePos2D(m_player.Position + ShadowDefines.SHADOW_OFFSET * 1.6f);
            transform.SetLocalScale2D(m_player.GetShadowScale());
        }
        else
        {
            transform.SetAbsolutePos2D(m_object.position.ToVector2() + ShadowDefines.SHADOW_OFFSET);
        }
        // Rotation always copies the set object.
        transform.rotation = m_object.rotation;
    }
}
