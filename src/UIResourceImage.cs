/*
 * Loads a named sprite from the resource folder into an Image while the object is enabled, and
 * clears the Image when it is disabled. A missing Image reference is skipped in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourceImage : MonoBehaviour
{
    // The texture
    [SerializeField]
    Image m_image;

    [SerializeField]
    UIResourceTextures.Texture m_texture;

    private void OnEnable()
    {
        if (m_image != null)
        {
            m_image.sprite = UIResourceTextures.GetResourceSprite(m_texture);
        }
    }

    private void OnDisable()
    {
        if (m_image != null)
        {
            m_image.sprite = null;
        }
    }
}
