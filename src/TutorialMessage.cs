using UnityEngine;

/// <summary>
/// A tutorial message box. Showing or hiding it tells the battle (which may slow the game down
/// to m_pauseTimeScale and, when the box waits for its OK button, stops the player's input)
/// and the tutorial triggers that wait for it. A box with a button hides itself on OK.
/// </summary>
public class TutorialMessage : MonoBehaviour
{
	public bool m_pauseGame = false;
	public float m_pauseTimeScale = 0.0f;
	public GameObject m_button;

	public void OnEnable()
	{
		EventManager.OnTutorialOkPressed += OnTutorialOkPressed;
	}

	public void OnDisable()
	{
		EventManager.OnTutorialOkPressed -= OnTutorialOkPressed;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		EventManager.RaiseOnTutorialMessageShown(this);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		EventManager.RaiseOnTutorialMessageHidden(this);
	}

	public bool HasButton()
	{
		return m_button != null;
	}

	private void OnTutorialOkPressed()
	{
		if (HasButton())
		{
			Hide();
		}
	}
}
