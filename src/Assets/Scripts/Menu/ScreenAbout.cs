/*
 * Help screen that pages through three help sprites with arrow buttons, lighting the matching dot
 * in PointSpriteList, and returns to the previous screen by the back button or Escape. Paging
 * wraps around at both ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenAbout : MenuScreen
{
	public UISprite m_HelpSprite;
    public int m_CurrentPage =1;
    private List<string> PageNameList = new List<string>();
    public List<UISprite> PointSpriteList = new List<UISprite>();
    private string m_showParam; // Back returns the param this screen was shown with (the pause state only when opened from the pause)
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
        // Page names run 1 to 3 in order; SetHelpSprite indexes this list with the page minus one.
        PageNameList.Add("Help_Sprite1");
        PageNameList.Add("Help_Sprite2");
        PageNameList.Add("Help_Sprite3");
	}

	public override void Show(string param = null)
	{
		base.Show(param);
        m_showParam = param;
        // Every show restarts at the first page.
        m_CurrentPage = 1;

        SetHelpSprite(m_CurrentPage);

        
	}
    private void Update()
    {
        base.Update();
        // Escape does the same as ButtonBack, passing the same param back.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            m_menuManager.Back(m_showParam);
        }
    }
    /// <summary>
    /// 页数结算
    /// </summary>
    /// <param name="m_Page">页数</param>
    /// <param name="m_MaxPage">最多页数</param>
    public int PageJiSuan(int m_Page, int m_MaxPage = 3)
    {
        // Wraps the page into 1..m_MaxPage by adding or subtracting m_MaxPage until it fits: with
        // the default of 3, 0 gives 3 and 4 gives 1; m_MaxPage must be at least 1 for the
        // recursion to end.
        if (m_Page >=1 && m_Page <= m_MaxPage)
        {
            return m_Page;
        }
        else
        {
            if (m_Page < 1)
            {
                return PageJiSuan(m_Page + m_MaxPage, m_MaxPage);
            }
            else
            {
                return PageJiSuan(m_Page - m_MaxPage, m_MaxPage);
            }
        }
    }
    public void SetHelpSprite(int m_Page)
    {
        m_HelpSprite.spriteName = PageNameList[m_Page-1];
        m_HelpSprite.MakePixelPerfect();
        // Only the dot at index page minus one is set on; every other dot is reset to off.
        for (int i = 0; i < PointSpriteList.Count; i++)
        {
            if (i == m_Page-1)
            {
                PointSpriteList[i].spriteName = "Help_Point_On";
                PointSpriteList[i].MakePixelPerfect();
            }
            else
            {
                PointSpriteList[i].spriteName = "Help_Point_Off";
                PointSpriteList[i].MakePixelPerfect();
            }
        }
    }

	public override void OnClick(GameObject button)
	{
		base.OnClick(button);
        if (button.name == "ButtonBack")
        {
            m_menuManager.Back(m_showParam);
        }
        if (button.name == "ButtonLeftArrow")
        {
            m_CurrentPage = PageJiSuan(m_CurrentPage-1);
            Debug.Log(m_CurrentPage);
            SetHelpSprite(m_CurrentPage);
        }
        if (button.name == "ButtonRightArrow")
        {
            m_CurrentPage = PageJiSuan(m_CurrentPage+1);
            SetHelpSprite(m_CurrentPage);
        }
	}
}
