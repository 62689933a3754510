using UnityEngine;

//! Implements the behavior for the Credits screen.
public class ScreenCredits : MenuScreen
{
	public ScreenCredits()
	{
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
	}
	
	private void Update()
	{
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{	// revert us to the game pause screen.
			m_menuManager.Back(Constants.gamePauseState, false);
		}
	}
	
	public override void OnClick(UnityEngine.GameObject button){
		base.OnClick(button);
		
		if(button.name == "ButtonBack") { 
			m_menuManager.Back(Constants.gamePauseState, false);
		}
	}
}
