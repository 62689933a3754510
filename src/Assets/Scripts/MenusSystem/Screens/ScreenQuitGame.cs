/*
 * Quit-battle confirmation screen: Show finds the BattleManager in the scene and displays the
 * PlayHaven button group. The quit button tears down battle effects, aborts the battle and opens
 * the map, while Escape aborts the battle and loads the main menu scene.
 */
using UnityEngine;

public class ScreenQuitGame : MenuScreen
{
    private BattleManager   m_session;
    private Transform       m_playHavenButtons;
    private Transform       m_normalButtons;

    public ScreenQuitGame() : base() { }

    public override void Awake()
    {
        base.Awake();

        m_playHavenButtons = UnityEx.FindChild(transform, "PlayhavenButtons", true);
        m_normalButtons = UnityEx.FindChild(transform, "RegularButtons", true);
    }

    public override void Show(string param = null)
    {
        base.Show(param);

        // Looked up on each Show, so the session is whichever BattleManager exists at that moment.
        m_session = FindObjectOfType(typeof(BattleManager)) as BattleManager;

        m_playHavenButtons.gameObject.SetActive(true);
        m_normalButtons.gameObject.SetActive(false);
    }

    private void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            m_session.AbortBattle();
            GameManager.instance.EnterMenuScene("ScreenMainMenu", string.Empty);
        }
    }

    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

	    if (button.name == "ButtonQuit")
	    {
            if( ScreenGame.m_ShanDian )
                Destroy( ScreenGame.m_ShanDian );
		    // The camera's parent holds the shake tween, and resetting and disabling it stops any
		    // shake still running when the battle ends.
		    TweenPosition shake = GameObject.Find("Main Camera").transform.parent.GetComponent<TweenPosition>();
		    shake.Reset();
		    shake.enabled = false;

            m_session.AbortBattle();

		    // Restores normal time, which the pause screen sets to zero before it leads here.
		    Time.timeScale = 1.0f;
		    m_menuManager.SetScreen("ScreenMap");
        }
	    else if (button.name == "ButtonResume")
	    {
		    m_menuManager.Back();
        }
	    else if (button.name == "ButtonMoreGames")
	    {
            EventManager.RaiseOnUIMenuMainMenuButtonMoreGames();
	    }
    }
}
