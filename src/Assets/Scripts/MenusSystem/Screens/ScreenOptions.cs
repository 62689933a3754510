/*
 * Runs the options menu screen: it toggles music, sound and notification settings stored in
 * PlayerData, opens the credits, about and armory screens, and shows or hides the social logout
 * and restore buttons. Awake caches the child widgets. Show records whether the screen was opened
 * from the in-game pause menu, and that flag is passed on to the music and sound toggles, their
 * events and the credits and about screens. SetDynamicLabels refreshes the sound and music sprites
 * from PlayerData on Start, on each Show and after each toggle.
 */
using UnityEngine;

public class ScreenOptions : MenuScreen
{
    /// <summary>
    /// True when Show received Constants.gamePauseState; it is reset on every Show, so it reflects
    /// only the most recent opening.
    /// </summary>
    private bool m_pauseState = false;
    private UISprite m_soundButtonSprite;
    private UISprite m_musicButtonSprite;
    private UIImageButton m_facebookLogout;
    private UIImageButton m_twitterLogout;
    private UIImageButton m_googleLogout;
    private UIImageButton m_restoreButton;

    public ScreenOptions() : base() { }

    public override void Awake()
    {
        base.Awake();

        m_soundButtonSprite = UnityEx.FindChild(transform, "SpriteSound").GetComponent<UISprite>();
        m_musicButtonSprite = UnityEx.FindChild(transform, "SpriteMusic").GetComponent<UISprite>();
        m_facebookLogout = UnityEx.FindChild(transform, "ButtonFacebookLogout", true).GetComponent<UIImageButton>();
        m_twitterLogout = UnityEx.FindChild(transform, "ButtonTwitterLogout", true).GetComponent<UIImageButton>();
        m_googleLogout = UnityEx.FindChild(transform, "ButtonGoogleLogout", true).GetComponent<UIImageButton>();
        m_restoreButton = UnityEx.FindChild(transform, "ButtonRestore", true).GetComponent<UIImageButton>();
    }

    public override void Start()
    {
        base.Start();

        SetDynamicLabels();
    }

    public override void Show(string param = null)
    {
        base.Show(param);

        m_pauseState = param == Constants.gamePauseState ? true : false;
        SetDynamicLabels();
        // Twitter, Google and restore buttons are hidden on every Show, while Facebook visibility
        // is left to ShowFacebookButton.
        NGUITools.SetActive(m_twitterLogout.gameObject, false);
        NGUITools.SetActive(m_googleLogout.gameObject, false);
        NGUITools.SetActive(m_restoreButton.gameObject, false);
    }

    void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            m_menuManager.Back();
        }
    }

    private void SetDynamicLabels()
    {
        // Each sprite names the opposite of the stored setting: with sound off the button shows
        // label_soundon, and with sound on it shows label_soundoff.
        m_soundButtonSprite.spriteName = !PlayerData.sound ? "label_soundon" : "label_soundoff";
        m_musicButtonSprite.spriteName = !PlayerData.music ? "label_musicon" : "label_musicoff";
    }

    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

        if (button.name == "ButtonMusic")
        {
            // The flag is flipped first so TurnMusic and the labels see the new value; the
            // argument passed on is true only when the screen was not opened from pause.
            PlayerData.music = !PlayerData.music;
            GameManager.instance.m_music.TurnMusic(!m_pauseState);
            SetDynamicLabels();

            EventManager.RaiseOnUIMenuScreenOptionsButtonMusic(!m_pauseState);
        }
        else if (button.name == "ButtonSound")
        {
            PlayerData.sound = !PlayerData.sound;
            SoundManager.TurnSound(PlayerData.sound, !m_pauseState);
            SetDynamicLabels();

            // The click sound plays only when sound was just turned on, using the button's own
            // UIButtonSound clip, so turning sound off stays silent.
            if (PlayerData.sound)
            {
                NGUITools.PlaySound(button.GetComponent<UIButtonSound>().audioClip);
            }

            EventManager.RaiseOnUIMenuScreenOptionsButtonSound(!m_pauseState);
        }
        else if (button.name == "ButtonCredits")
        {
            // Passing the pause param forward keeps the credits screen aware that it was reached
            // from the pause menu.
            if (!m_pauseState)
            {
                m_menuManager.SetScreen("ScreenCredits");
            }
            else
            {
                m_menuManager.SetScreen("ScreenCredits", Constants.gamePauseState);
            }
        }
        else if (button.name == "ButtonAbout")
        {
            if (!m_pauseState)
            {
                m_menuManager.SetScreen("ScreenAbout");
            }
            else
            {
                m_menuManager.SetScreen("ScreenAbout", Constants.gamePauseState);
            }
        }
        else if (button.name == "ButtonShop")
        {
            // Opens the armory with the Crystals param and reports the store opening with this
            // class's type name.
            m_menuManager.SetScreen("ScreenArmory", "Crystals");
            EventManager.RaiseOnOpenedStore(GetType().ToString());
        }
        else if (button.name == "ButtonBack")
        {
            m_menuManager.Back();
        }
        else if (button.name == "ButtonFacebookLogout")
        {
        }
        else if (button.name == "ButtonTwitterLogout")
        {
        }
        else if (button.name == "ButtonGoogleLogout")
        {
        }
        else if (button.name == "ButtonRestore")
        {
            GameManager.instance.m_storeManager.Restore();
        }
        else if (button.name == "ButtonNotifications")
        {
            if (PlayerData.m_notificationsEnabled)
            {
                PlayerData.m_notificationsEnabled = false;
                LocalNotificationsController.UnsubcribeFromNotifications();
            }
            else
            {
                PlayerData.m_notificationsEnabled = true;
                LocalNotificationsController.SetupNotifications();
            }
            SetDynamicLabels();
        }
    }

    public void ShowFacebookButton(bool show)
    {
        // The button shows only when the caller asks for it and social networks are enabled in
        // PlayerData.
        NGUITools.SetActive(m_facebookLogout.gameObject, show && PlayerData.m_socialNetworksEnabled);
    }

    public void ShowTwitterButton(bool show)
    {
        NGUITools.SetActive(m_twitterLogout.gameObject, show && PlayerData.m_socialNetworksEnabled);
    }

    public void ShowGoogleButton(bool show)
    {
        NGUITools.SetActive(m_googleLogout.gameObject, false);
    }
}
