/*
 * Base class for a full menu screen on an NGUI panel: it registers with MenuManager under its
 * GameObject name, routes its buttons' messages back to itself, and starts hidden. Show and Hide
 * move the panel between z -50 and z 500 as well as toggling it active, cascade to registered
 * sub-screens and raise EventManager notifications that other components react to. Subclasses
 * override OnClick and call the base so each press still raises OnUIMenuButton.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class MenuScreen : MonoBehaviour
{
	protected MenuManager m_menuManager; 
	protected UIPanel m_panel;
	protected List<MenuSubScreen> m_subScreens = new List<MenuSubScreen>();

	public virtual void Awake()
	{
		m_panel = GetComponent<UIPanel>();
		AttachButtons();

		// Expects a MenuManager in the scene; the GameObject name used here is the name SetScreen
		// must be given.
		m_menuManager = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		m_menuManager.Register(gameObject.name, this);
	}
	
	public virtual void Start()
	{
		// Every screen begins hidden; MenuManager.SetScreen is what brings one up.
		Hide();
	}

	public virtual void OnEnable()
	{

	}
	
	public virtual void OnDisable()
	{
		
	}
	
	public virtual void Update()
	{
		
	}
	
	public virtual void Show(string param = null)
	{
		transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
		NGUITools.SetActive(gameObject, true);
		
		m_panel.Refresh();
		// Rewinding every tweener lets entry animations replay each time the screen is shown.
		UITweener[] tweeners = GetComponentsInChildren<UITweener>();
		foreach(UITweener tweener in tweeners)
		{
			tweener.Reset();
		}

		foreach(MenuSubScreen subScreen in m_subScreens)
		{
			subScreen.Show();
		}

		EventManager.RaiseOnUIMenuShown(this);
	}
	
	public virtual void Hide()
	{
		transform.localPosition = new Vector3(0.0f, 0.0f, 500.0f);

		foreach(MenuSubScreen subScreen in m_subScreens)
		{
			subScreen.Hide();
		}
		NGUITools.SetActive(gameObject, false);
	
		m_panel.Refresh();
		EventManager.RaiseOnUIMenuHidden(this);
	}
	
	public virtual void RegisterSubScreen(string name, MenuSubScreen subScreen)
	{
		m_subScreens.Add(subScreen);
	}
	
	public virtual void OnClick(GameObject button)
	{
		EventManager.RaiseOnUIMenuButton(this, button.name);
	}

	protected virtual void SetLabelText(string labelName, string text)
	{
		// Includes inactive labels and sets every label with that name, not just the first.
		UILabel[] labels = GetComponentsInChildren<UILabel>(true);
		foreach (UILabel label in labels)
		{
			if (label.name == labelName)
			{
				label.text = text;
			}
		}
	}
    
    /// <summary>
    /// Replaces any UIButtonMessage on each active child button with three new ones sending
    /// OnClick, OnPress and OnRelease to this screen, so click handling stays on the screen
    /// whatever the prefab had set.
    /// </summary>
    public void AttachButtons()
    {
        List<MonoBehaviour> buttons = new List<MonoBehaviour>();
        buttons.AddRange(GetComponentsInChildren<UIButton>());
        buttons.AddRange(GetComponentsInChildren<UIImageButton>());

        foreach (MonoBehaviour button in buttons)
        {
            UIButtonMessage[] buttonMessages = button.gameObject.GetComponents<UIButtonMessage>();
            foreach (UIButtonMessage buttonMessage in buttonMessages)
            {
                DestroyImmediate(buttonMessage);
            }

            UIButtonMessage msgClick = button.gameObject.AddComponent<UIButtonMessage>();
            msgClick.target = gameObject;
            msgClick.trigger = UIButtonMessage.Trigger.OnClick;
            msgClick.functionName = "OnClick";

            UIButtonMessage msgDown = button.gameObject.AddComponent<UIButtonMessage>();
            msgDown.target = gameObject;
            msgDown.trigger = UIButtonMessage.Trigger.OnPress;
            msgDown.functionName = "OnPress";

            UIButtonMessage msgUp = button.gameObject.AddComponent<UIButtonMessage>();
            msgUp.target = gameObject;
            msgUp.trigger = UIButtonMessage.Trigger.OnRelease;
            msgUp.functionName = "OnRelease";
        }
    }
}
