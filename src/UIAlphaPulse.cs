/*
 * Pulses the alpha of one UI component along a sine wave between m_minAlpha and m_maxAlpha; m_type
 * picks an Image, a Text or a CanvasGroup. Start caches only the component for the chosen type,
 * and each enable resets the timer so the pulse restarts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAlphaPulse : MonoBehaviour
{
    private enum ComponentType
    {
        IMAGE,
        TEXT,
        CANVAS_GROUP,
    }

    [SerializeField] private ComponentType m_type = ComponentType.IMAGE;
    [SerializeField] private float m_speed = 2f;

    private CanvasGroup m_canvasGroup;
    private Image m_image;
    private Text m_text;

    [SerializeField] private float m_maxAlpha = 1;
    [SerializeField] private float m_minAlpha = 0;

    private float m_timer = 0;

    void Start()
    {
        switch (m_type)
        {
            case ComponentType.IMAGE:
                m_image = GetComponent<Image>();
                break;

            case ComponentType.TEXT:
                m_text = GetComponent<Text>();
                break;

            case ComponentType.CANVAS_GROUP:
                m_canvasGroup = GetComponent<CanvasGroup>();
                break;
        }
    }

    void OnEnable()
    {
        m_timer = 0;
    }

    void Update()
    {
        // The sine is mapped to 0..1, then scaled into the range. At timer 0 this gives the
        // midpoint, 0.5 with the defaults, and speed 2 makes one cycle last pi seconds, about 3.14
        // s.
        float alpha = (Mathf.Sin(m_timer * m_speed) * 0.5f + 0.5f) * (m_maxAlpha - m_minAlpha) + m_minAlpha;

        switch (m_type)
        {
            case ComponentType.IMAGE:
                // The Image colour is forced to white, replacing any tint, while Text keeps its
                // own RGB.
                m_image.color = new Color(1, 1, 1, alpha);
                break;

            case ComponentType.TEXT:
                m_text.color = new Color(m_text.color.r, m_text.color.g, m_text.color.b, alpha);
                break;

            case ComponentType.CANVAS_GROUP:
                m_canvasGroup.alpha = alpha;
                break;
        }

        m_timer += Time.deltaTime;
    }
}
