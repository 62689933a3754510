/*
 * Runs a first-launch birth-date gate: with age gating on, the player picks year, month and day,
 * sees an information panel, then a story image; with it off, Show jumps straight to the story.
 * Each step is a State passed to SetState, which toggles the matching UI areas and raises an
 * EventManager event. Continue advances DATE_SELECTION and INFORMATION, and tapping the story
 * image finishes by switching to the main menu and unloading two textures. The picker callbacks
 * keep the picked date parts in step with the popups.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenAgeGate : MenuScreen
{
	/// <summary>
	/// Year range offered by the picker, both ends included; Awake lists the years newest first,
	/// 2018 down to 1920.
	/// </summary>
	private const int MIN_YEAR = 1920;
	private const int MAX_YEAR = 2018;
	private enum State
	{
		DATE_SELECTION,
		INFORMATION,
		STORY,
		DONE
	};

	private State m_state;
	private UnityEngine.Transform m_dateParent;
	private UnityEngine.Transform m_messageParent;
	private UITexture m_story;
	private UITexture m_background;
	private UIPopupListEx m_yearPicker;
	private UIPopupListEx m_monthPicker;
	private UIPopupListEx m_dayPicker;
	/// <summary>
	/// Picked date parts; 0 means no usable pick yet, which Continue treats as missing.
	/// </summary>
	private int m_pickedMonth;
	private int m_pickedDay;
	private int m_pickedYear;

	public override void Awake()
	{
		base.Awake();
		
		m_dateParent = UnityEx.FindChild(transform, "DateSelectionArea", false);
		m_messageParent = UnityEx.FindChild(transform, "MessageArea", false);
		m_story = UnityEx.FindChild(transform, "StoryTexture", false).GetComponent<UITexture>();
		m_background = UnityEx.FindChild(transform, "Background", false).GetComponent<UITexture>();
		m_yearPicker = UnityEx.FindChild(transform, "YearPicker", false).GetComponent<UIPopupListEx>();
		m_monthPicker = UnityEx.FindChild(transform, "MonthPicker", false).GetComponent<UIPopupListEx>();
		m_dayPicker = UnityEx.FindChild(transform, "DayPicker", false).GetComponent<UIPopupListEx>();

		List<string> year = new List<string>();
		for(int i=MAX_YEAR; i>=MIN_YEAR; i--)
		{
			year.Add(i.ToString());
		}
		m_yearPicker.items = year;
		m_yearPicker.selection = "2000";
		m_yearPicker.popupHeight = 400.0f;

		List<string> month = new List<string>();
		for (int i=1; i<=12; i++)
		{
			month.Add(i.ToString());
		}
		m_monthPicker.items = month;
		m_monthPicker.popupHeight = 400.0f;

		List<string> day = new List<string> ();
		for (int i=1; i<=31; i++)
		{
			day.Add(i.ToString());
		}
		m_dayPicker.items = day;
		m_dayPicker.popupHeight = 400.0f;
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
		
		if (GameSettings.m_ageGatingEnabled)
		{
			SetState(State.DATE_SELECTION);
		}
		else
		{
			SetState(State.STORY);
		}
	}
	
	public void Update ()
	{
		base.Update();
	}

	private void SetState(State state)
	{
		m_state = state;
		switch (m_state)
		{
			case State.STORY:
			{
				NGUITools.SetActive(m_story.gameObject, true);
				EventManager.RaiseOnStoryScreenDisplayed();
			}
			break;
			
			case State.DATE_SELECTION:
			{
				NGUITools.SetActive(m_story.gameObject, false);
				NGUITools.SetActive(m_messageParent.gameObject, false);
				NGUITools.SetActive(m_dateParent.gameObject, true);
				
				EventManager.RaiseOnAgeGatingDateDisplayed();
			}
			break;
			
			case State.INFORMATION:
			{
				NGUITools.SetActive(m_messageParent.gameObject, true);
				NGUITools.SetActive(m_dateParent.gameObject, false);
				EventManager.RaiseOnAgeGatingInformationDisplayed();
			}
			break;
			
			case State.DONE:
			{
				EventManager.RaiseOnFirstGameMenuDisplayed();
				// Navigation is reset, so Back cannot return to the age gate; the textures are
				// unloaded only after this screen has been swapped out.
				MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
				Resources.UnloadAsset(m_background.mainTexture);
				Resources.UnloadAsset(m_story.mainTexture);
			}
			break;
		}
	}
	
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);
		
		if (button.name == "ButtonContinue")
		{
			switch (m_state)
			{
				case State.DATE_SELECTION:
				{
					bool validatedDate = true;
					// Each missing part is marked in red on its own, so every empty picker is
					// flagged in one press, and the state stays on DATE_SELECTION.
					if (m_pickedYear == 0)
					{
						m_yearPicker.textLabel.color = Color.red;
						validatedDate = false;
					}
					if (m_pickedMonth == 0)
					{
						m_monthPicker.textLabel.color = Color.red;
						validatedDate = false;
					}
					if (m_pickedDay == 0)
					{
						m_dayPicker.textLabel.color = Color.red;
						validatedDate = false;
					}
					
					if (validatedDate)
					{
						// Stored without zero padding, e.g. year 2000, month 5, day 7 gives
						// "2000-5-7".
						PlayerData.m_birthDate = string.Format("{0}-{1}-{2}", m_pickedYear, m_pickedMonth, m_pickedDay);
						
						// When the 13-year check on this date fails, social network features are
						// switched off for the player; the flow moves on to INFORMATION either
						// way.
						if (!UnityEx.ValidateYearsDelta(PlayerData.m_birthDate, 13))
						{
							PlayerData.m_socialNetworksEnabled = false;
						}
						SetState(State.INFORMATION);
					}
				}
				break;
				
				case State.INFORMATION:
				{
					SetState(State.STORY);
				}
				break;
			}
		}
		else if (button.name == "StoryTexture")
		{
			SetState(State.DONE);
		}
	}

	void OnYearSelectionChange()
	{
		// A parsed value clears the red warning set by Continue; unparseable text leaves 0, so the
		// next Continue flags this picker again.
		if(int.TryParse(m_yearPicker.selection, out m_pickedYear))
		{
			m_yearPicker.textLabel.color = Color.black;
		}
		else
		{
			m_pickedYear = 0;
		}
	}
	
	void OnMonthSelectionChange()
	{
		// Same rule as the year picker, applied to the month.
		if(int.TryParse(m_monthPicker.selection, out m_pickedMonth))
		{
			m_monthPicker.textLabel.color = Color.black;
		}
		else
		{
			m_pickedMonth = 0;
		}
	}
	
	void OnDaySelectionChange()
	{
		// Same rule as the year picker, applied to the day.
		if(int.TryParse(m_dayPicker.selection, out m_pickedDay))
		{
			m_dayPicker.textLabel.color = Color.black;
		}
		else
		{
			m_pickedDay = 0;
		}
	}
}
