/*
 * Floating name and health tag that follows a Damageable's tag point each LateUpdate. It is
 * coloured green for the spectated character's team and red otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterTag : MonoBehaviour
{
    public Text     refLabel;
    public Image    refHpBar;
    public Image    refPointer;

    private Damageable      m_owner;
    private Vector3         m_verticalOffset;
    private CanvasGroup     m_canvasGroup;
    private Transform       m_ownerTagPoint;

    private void Awake()
    {

    }

    /// <summary>
    /// Setup must run before the first LateUpdate, which uses the owner and canvas group stored
    /// here.
    /// </summary>
    public void Setup(Damageable owner)
    {
        m_owner = owner;
        m_ownerTagPoint = m_owner.GetAvatar().GetTagPoint();
        m_verticalOffset = new Vector3(0f, m_owner.GetAvatar().TagVerticalOffset, 0f);
        m_canvasGroup = GetComponent<CanvasGroup>();
    }
    
    private void LateUpdate()
    {
        // The tag is made invisible, and the rest of the frame skipped, when no GAME exists or the
        // owner is the local player.
        if(GAME.instance == null || m_owner == PlayerController.instance)
        {
            m_canvasGroup.alpha = 0f;
            return;
        }
        else
        {
            m_canvasGroup.alpha = 1f;
        }

        // A missing tag point or a dead owner destroys the tag for good.
        if (m_ownerTagPoint == null || m_owner.MyHp <= 0f)
        {
            Destroy(gameObject);
            return;
        }

        refLabel.text = m_owner.MyNickname;

        transform.position = m_ownerTagPoint.position + m_verticalOffset;
        refHpBar.fillAmount = m_owner.MyHp / m_owner.MaxHP;

        // Without a spectated character, position and health still update but the colours keep
        // their last values.
        if (GAME.instance.SpectatedCharacter == null) return;

        if (GAME.instance.SpectatedCharacter.MyTeam == m_owner.MyTeam)
        {
            refLabel.color = Color.green;
            refHpBar.color = Color.green;
            refPointer.color = Color.green;
        }
        else
        {
            refLabel.color = Color.red;
            refHpBar.color = Color.red;
            refPointer.color = Color.red;
        }
    }
}
