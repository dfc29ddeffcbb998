/*
 * Screen-space label that shows the owning Photon player's nickname over a Character. Each
 * LateUpdate it projects the character's position plus Offset through the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldName : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0f, 2.5f, 0f);

    private Character   m_character;
    private Text        m_text;
    private Transform   m_transform;
    private RectTransform m_canvasRect;
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        m_transform = transform;
        m_text = GetComponent<Text>();
        m_canvasGroup = GetComponent<CanvasGroup>();
        // Awake reads HudManager.instance, which is set in HudManager.Start, so that Start must
        // already have run.
        m_canvasRect = HudManager.instance.HudCanvas.GetComponent<RectTransform>();
    }

    public void Setup(Character player)
    {
        m_character = player;
        m_text.text = player.photonView.owner.NickName;
    }

    void LateUpdate()
    {
        // The label destroys itself once the character is gone or dead.
        if(m_character == null || m_character.MyHp <= 0f)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 pos = Camera.main.WorldToScreenPoint(m_character.MyTransform.position + Offset);
        transform.position = pos;
    }
}
