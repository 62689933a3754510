/*
 * Keeps one persistent menu manager that maps screen names to MenuScreen objects and tracks a
 * history stack of names whose top is the visible screen. Screens register themselves by
 * GameObject name; SetScreen hides the top, shows the target and pushes it, and Back pops and
 * re-shows the screen below. ManualStart picks the first screen from the stored birth date and any
 * pending promotion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour 
{
	public string m_firstScreen;
    public static MenuManager instance;
    public MusicManager m_musicManager;

	private Dictionary<string, MenuScreen> m_menuScreens = new Dictionary<string, MenuScreen>();
	private Stack<string> m_navigationStack = new Stack<string>();

    public void Awake()
    {
        // A later copy destroys itself, so instance stays the first one, kept alive across scene
        // loads.
        if(instance)
        {
			GameObject.DestroyImmediate(gameObject);
            return;
        }

		GameObject.DontDestroyOnLoad(gameObject);
        instance = this;
    }

	public void Start()
	{

	}

    public void ManualStart()
    {
		if (PlayerData.m_birthDate == string.Empty)
		{
			SetScreen("ScreenMainMenu", null, false);
		}
		else
		{
			EventManager.RaiseOnFirstGameMenuDisplayed();

			if (GameManager.instance.m_promotionsManager != null && GameManager.instance.m_promotionsManager.GetPromotion() != null)
			{
				SetScreen("ScreenPromotion", null, false);
			}
			else if (m_firstScreen != string.Empty)
			{
				SetScreen(m_firstScreen, null, false);
			}
		}
    }

    public void OnEnable()
	{

	}

	public void OnDisable()
	{

	}

	public void Update()
	{

	}

	public void Register(string name, MenuScreen menuScreen)
	{
		// The first registration of a name wins; later screens with the same GameObject name are
		// ignored.
		if (!m_menuScreens.ContainsKey(name))
		{
			m_menuScreens.Add(name, menuScreen);
		}
	}

	public MenuScreen GetCurrentScreen()
	{
		if (m_navigationStack.Count > 0)
		{
			return m_menuScreens[m_navigationStack.Peek()];
		}
		return null;
	}
	
	public MenuScreen GetScreen(string name)
	{
		if (m_menuScreens.ContainsKey(name))
		{
			return m_menuScreens[name];
		}
		return null;
	}
	
	public void SetScreen(string name, string param = null, bool resetNavigation = false)
	{
		if (!m_menuScreens.ContainsKey(name))
		{
			if (GameManager.DEBUG_ENABLED == true)
			{
				Debug.LogError(string.Format("Trying to navigate to an unregsitered screen ('{0}')", name));
			}
			return;
		}
		
		string topScreen = (m_navigationStack.Count > 0) ? m_navigationStack.Peek() : null;
		if (topScreen != null)
		{
			m_menuScreens[topScreen].Hide();
		}
		
		// Show runs before the push, so during Show GetCurrentScreen still returns the previous
		// screen; showing the current name again pushes a duplicate entry.
		m_menuScreens[name].Show(param);
		if (resetNavigation)
		{
			m_navigationStack.Clear();
		}
		m_navigationStack.Push(name);
	}
	
	public void Back(string param = null, bool resetNavigation = false)
	{
		// With one screen or none in history there is nothing to return to: the call only logs in
		// debug builds, though resetNavigation is still applied below.
		if (m_navigationStack.Count <= 1)
		{
			if (GameManager.DEBUG_ENABLED == true)
			{
				Debug.LogError(string.Format("MenuManager::Back() called with an undersized stack ({0} screen in history)", m_navigationStack.Count));
			}
		}
		else
		{
			m_menuScreens[m_navigationStack.Pop()].Hide();
			m_menuScreens[m_navigationStack.Peek()].Show(param);
		}

		if (resetNavigation && m_navigationStack.Count > 0)
		{
			string currentScreen = m_navigationStack.Peek();
			m_navigationStack.Clear();
			m_navigationStack.Push(currentScreen);
		}
	}

	public string GetPreviousScreenName()
	{
		if (m_navigationStack.Count > 0)
		{
			// Stack.ToArray lists the top first, so index 1 is the screen below the current one.
			string[] screensNames = m_navigationStack.ToArray();
			if(screensNames.Length > 1)
			{
				return screensNames[1];
			}
			return null;
		}
		return null;
	}
}
