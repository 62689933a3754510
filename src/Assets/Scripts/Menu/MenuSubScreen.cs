/*
 * Panel nested in a MenuScreen that the parent shows and hides with itself; in Awake it routes its
 * buttons' clicks to the parent's OnClick, registers with the parent and hides.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class MenuSubScreen : MonoBehaviour 
{
	public MenuScreen m_parentScreen;

	protected UIPanel m_panel;
	
	public virtual void Awake()
	{
		m_panel = GetComponent<UIPanel>();

		// Attach Callbacks
		List<MonoBehaviour> buttons = new List<MonoBehaviour>();
		buttons.AddRange (GetComponentsInChildren<UIButton>());
		buttons.AddRange (GetComponentsInChildren<UIImageButton>());
		
		foreach(MonoBehaviour button in buttons)
		{
			UIButtonMessage callback = button.gameObject.GetComponent<UIButtonMessage>();

			if(callback == null)
			{
				callback = button.gameObject.AddComponent<UIButtonMessage>();
			}

			// m_parentScreen must be set before Awake; a button's first existing UIButtonMessage
			// is reused and retargeted rather than duplicated.
			callback.target = m_parentScreen.gameObject;
			callback.trigger = UIButtonMessage.Trigger.OnClick;
			callback.functionName = "OnClick";
		}
		
		m_parentScreen.RegisterSubScreen(gameObject.name, this);
		
		Hide();
	}
	
	public virtual void Start()
	{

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
	
	public virtual void Show()
	{
		// Keeps x and y, moving only z; needs a UIDraggablePanel on the same object, whose scroll
		// position is reset on each show.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -50.5f);
		NGUITools.SetActive(gameObject, true);

		GetComponent<UIDraggablePanel>().ResetPosition();
		m_panel.Refresh();
	}
	
	public virtual void Hide()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 500.0f);
		NGUITools.SetActive(gameObject, false);
		
		m_panel.Refresh();
	}
}
