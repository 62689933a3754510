/*
 * Shows the current promotion from the promotions manager as an image and a localized button
 * label, runs its action on accept, and returns to the main menu on close or Escape.
 */
using UnityEngine;

public class ScreenPromotion : MenuScreen
{
    private Promotion m_activePromotion;
    private UITexture m_image;
    private UILabel m_buttonLabel;

    public ScreenPromotion() : base() { }

    public override void Awake()
    {
        base.Awake();

        m_image = UnityEx.FindChild(transform, "PromotionImage").GetComponent<UITexture>();
        m_buttonLabel = UnityEx.FindChild(transform, "PromotionButtonText").GetComponent<UILabel>();
    }

    public override void Show(string param = null)
    {
        base.Show(param);
        // A promotion is applied only when the game manager, its promotions manager and a current
        // promotion all exist; otherwise the previously applied promotion, if any, stays in place.
        if (GameManager.instance != null && GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null) ApplyPromotion(GameManager.instance.m_promotionsManager.GetPromotion());
    }

    public override void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
        }
    }

    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

        if (button.name == "PromotionButtonAccept")
        {
            // Acts on whatever ApplyPromotion last stored, since m_activePromotion is set nowhere
            // else.
            m_activePromotion.PerformAction();
        }
        else if (button.name == "PromotionButtonClose")
        {
            MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
        }
    }

    public void ApplyPromotion(Promotion promotion)
    {
        m_activePromotion = promotion;

        m_buttonLabel.text = StringManager.Instance.GetString(m_activePromotion.buttonTextID);
        m_image.material.mainTexture = m_activePromotion.imageTexture;
    }
}
