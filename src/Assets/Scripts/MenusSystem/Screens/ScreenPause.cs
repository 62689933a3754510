/*
 * Pause screen that freezes game time on Show, keeps the music paused every frame while it stays
 * open, and restores the time scale before going back to the game; Escape and the quit button both
 * open the quit-game screen.
 */
using UnityEngine;

public class ScreenPause : MenuScreen
{
    public ScreenPause() : base() { }

    public override void Show(string param = null)
    {
        base.Show(param);

	    Time.timeScale = 0f;

	    if(param == "pause")
		    EventManager.RaiseOnGamePaused(true);
    }

    public void Update()
    {
		if ( GameManager.instance.m_music.IsPlaying() )
		{
			GameManager.instance.m_music.Pause();
		}
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            m_menuManager.SetScreen("ScreenQuitGame");
        }
    }

    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

        if (button.name == "ButtonResume")
	    {
		    ReturnToGame();
        }
        else if (button.name == "ButtonOptions")
	    {
		    m_menuManager.SetScreen("ScreenOptions", Constants.gamePauseState);
        }
        else if (button.name == "ButtonQuit")
	    {
		    m_menuManager.SetScreen("ScreenQuitGame");
        }
    }

    private void ReturnToGame()
    {
        // Time scale is restored before Back so the resumed screen runs at normal speed, and the
        // unpause event fires only afterwards.
        Time.timeScale = 1f;

        m_menuManager.Back("pause");
        EventManager.RaiseOnGamePaused(false);
    }
}
