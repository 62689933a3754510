using UnityEngine;

//! Implements the behavior for the Credits screen.
public class ScreenCredits : MenuScreen
{
	private string m_showParam; // Back returns the param this screen was shown with (the pause state only when opened from the pause)

	public ScreenCredits()
	{
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
		m_showParam = param;
	}
	
	private void Update()
	{
		// This private Update hides the MenuScreen one, so the base behaviour only runs through
		// this explicit call.
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{	// revert us to the game pause screen.
			// Escape takes the same path as ButtonBack, passing the stored show param.
			m_menuManager.Back(m_showParam, false);
		}
	}
	
	public override void OnClick(UnityEngine.GameObject button){
		base.OnClick(button);
		
		if(button.name == "ButtonBack") { 
			m_menuManager.Back(m_showParam, false);
		}
	}
}
