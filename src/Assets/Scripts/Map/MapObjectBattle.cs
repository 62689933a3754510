/*
 * One battle marker on the map. Init finds the child widgets and stores the battle data.
 * RefreshData then chooses a State from PlayerData, and SetState shows or hides widgets and sets
 * the button sprites for that state. OnClick starts the battle only when the marker is not locked,
 * the camera is not dragging, the screen is not in transition, and TiLiZuGou approves. Update puts
 * the button's normal sprite back while the map is being dragged, so a pan does not leave it
 * looking pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapObjectBattle : MapObject 
{
	/// <summary>
	/// Both arrays are indexed by (int)State, so their order must match LOCKED, UNLOCKED, CURRENT,
	/// INVISIBLE.
	/// </summary>
	private readonly static string[] NORMAL_SPRITES = new string[] { "battle_locked", "battle_won", "battle_current", "battle_locked" };
	private readonly static string[] PRESSED_SPRITES = new string[] { "battle_locked", "battle_won_active", "battle_current_active", "battle_locked" };
	private const float LOADING_ROTATION_SPEED = -100;
	
	private const float DEBUG_LOADING_TIME = 0.0f;
	
	private enum State
	{
		LOCKED,
		UNLOCKED,
		CURRENT,
		INVISIBLE
	};
	
	private UILabel m_battleIndex;
	private UILabel m_bestScore;
	private UIImageButton m_button;
	private UISprite m_buttonImage;
	private UISprite m_glowImage;
	private UISprite m_fbImage;
	private UISprite m_fbLoadingImage;
	private UITexture m_fbTexture;
	private bool m_loadedfbTexture = false;
	private MapBattleData m_battleData;
	private State m_state;
	private float m_timer = 0;
	private MapCameraController m_mapCamera;

	/// <summary>
	/// Must be called before Start, because Start calls RefreshData, which reads m_battleData.
	/// </summary>
	public void Init(MapBattleData battleData)
	{
		m_battleData = battleData;
		
		m_battleIndex = UnityEx.FindChild(transform, "BattleNumber", true).GetComponent<UILabel>();
		m_bestScore = UnityEx.FindChild(transform, "BestScore", true).GetComponent<UILabel>();
		m_battleIndex.text = battleData.m_battleIndex.ToString();

		m_button = UnityEx.FindChild(transform, "Button", true).GetComponent<UIImageButton>();
		// The battle index is appended to the button's name, so each button's name is unique to
		// its battle.
		m_button.name += battleData.m_battleIndex.ToString();
		m_buttonImage = UnityEx.FindChild(m_button.transform, "Sprite", true).GetComponent<UISprite>();
		m_glowImage = UnityEx.FindChild( transform, "Glow", true ).GetComponent<UISprite>();
		
		m_mapCamera = FindObjectOfType(typeof(MapCameraController)) as MapCameraController;
		
		m_fbTexture = UnityEx.FindChild(transform, "Friend", true).GetComponent<UITexture>();
		m_fbTexture.gameObject.SetActive(false);
		
		m_fbImage = UnityEx.FindChild(transform, "FBBackground", true).GetComponent<UISprite>();
		m_fbImage.gameObject.SetActive(false);
		
		m_fbLoadingImage = UnityEx.FindChild(transform, "Loading", true).GetComponent<UISprite>();
		m_fbLoadingImage.gameObject.SetActive(false);
		
	}
	
	private void Start()
	{
		RefreshData();
	}

	private void Update()
	{
		m_timer += Time.deltaTime;
		// The pressed look is dropped only once IsDragging reports movement past its 10-unit
		// threshold.
		if( m_button.target.spriteName == m_button.pressedSprite && m_mapCamera.IsDragging() )
		{
			m_button.target.spriteName = m_button.normalSprite;
		}
						
		switch (m_state)
		{
			case State.LOCKED:
				
				break;
				
			case State.UNLOCKED:
				
				break;
				
			case State.CURRENT:
				
				break;
		}
	}

	private void SetState(State state)
	{
		m_state = state;
		
		switch (m_state)
		{
		case State.LOCKED:
			m_bestScore.text = "0";
			m_bestScore.gameObject.SetActive(false);
			m_battleIndex.gameObject.SetActive(false);
			m_button.gameObject.SetActive(true);
			
			m_glowImage.gameObject.SetActive( false );
			break;
			
		case State.UNLOCKED:
			// The format uses a thousands separator, so 12345 becomes "12,345" under a culture
			// that uses commas; a score of 0 or less is shown as "-" instead.
			m_bestScore.text = string.Format("{0:n0}", PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore);
			m_battleIndex.gameObject.SetActive(true);
			m_button.gameObject.SetActive(true);
			m_bestScore.gameObject.SetActive(true);
			m_glowImage.gameObject.SetActive( false );
			
			if(PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore <= 0)
			{
				m_bestScore.text = "-";
			}
			
			break;
			
		case State.CURRENT:
			m_bestScore.text = "0";
			m_battleIndex.gameObject.SetActive(false);
			m_button.gameObject.SetActive(true);
			m_bestScore.gameObject.SetActive(false);
			
			m_glowImage.gameObject.SetActive( true );
			break;
			
		case State.INVISIBLE:
			m_bestScore.text = "0";
			m_battleIndex.gameObject.SetActive(false);
			m_button.gameObject.SetActive(false);
			m_bestScore.gameObject.SetActive(false);
			
			m_glowImage.gameObject.SetActive( false );
			break;
		}
		
		// Hover and pressed use the active sprite, while normal and disabled use the plain one.
		m_button.normalSprite = NORMAL_SPRITES[(int)m_state];
		m_button.hoverSprite = PRESSED_SPRITES[(int)m_state];
		m_button.disabledSprite = NORMAL_SPRITES[(int)m_state];
		m_button.pressedSprite = PRESSED_SPRITES[(int)m_state];
		
		m_buttonImage.spriteName = NORMAL_SPRITES[(int)m_state];
		m_buttonImage.MakePixelPerfect();
	}
	
	private void OnClick()
	{
		if( m_state != State.LOCKED )
		{
			if( !m_mapCamera.IsDragging() && !m_screen.IsTransition() && TiLiZuGou())
			{
				CreatTiLiPiaoDong();
				PlayerData.m_TongJiGold = 0;//进局前重置金币统计
				PlayerData.m_LianShaGold = 0;//进局前重置金币统计
				m_screen.MoveToGame( m_battleData.m_battleIndex );
				using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))  
				{
					using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))  
					{
						// The Android current activity's DCLevelCount method is called with
						// "begin," and the battle index.
						jo.Call ("DCLevelCount", "begin,"+m_battleData.m_battleIndex.ToString());
					}   
				}	
			}
		}
	}
	
	void CreatTiLiPiaoDong()
	{
		GameObject clone = Instantiate(Resources.Load("Menus/LabelPiaoDong")) as GameObject;
		clone.transform.parent = transform;
		
		// The floating label is parented to this marker at a fixed local offset. Its text is the
		// localized TILI_TITLE, then " -", then the TiLiXiaoHaoFromBattle value; a value of 5
		// gives "<title> -5".
		clone.transform.localPosition = new Vector3(12,18,0);
		clone.transform.localScale = new Vector3(40f,40f,0);
		clone.GetComponent<UILabel>().text = StringManager.Instance.GetString("TILI_TITLE") +" -"+TiLiManager.TiLiXiaoHaoFromBattle(m_battleData.m_battleIndex);
		
	}
	
	bool TiLiZuGou()
	{		
		// The event is raised with "chaYu/(level+11)" either way. For example, with a current
		// value of 20, a required 6 and level 4, the text is "14/15" and the result is true; with
		// a current value of 3, it is "-3/15" and the result is false.
		int chaYu = (PlayerData.m_CurrentTiLi - TiLiManager.TiLiXiaoHaoFromBattle(m_battleData.m_battleIndex));
		if(PlayerData.m_CurrentTiLi >= TiLiManager.TiLiXiaoHaoFromBattle(m_battleData.m_battleIndex)){	
			
			EventManager.RaiseOnSendTiLi(string.Format("{0}/{1}",chaYu.ToString(), (PlayerData.m_playerLevel + 11).ToString()), chaYu);
			
			Dictionary<string,string> extra = new Dictionary<string, string>();
			extra["TiLi"] = TiLiManager.TiLiXiaoHaoFromBattle(m_battleData.m_battleIndex).ToString();
			
			return true;
		}
		EventManager.RaiseOnSendTiLi(string.Format("{0}/{1}",chaYu.ToString(), (PlayerData.m_playerLevel + 11).ToString()), chaYu);
		return false;
	}
	
	private void LoadFriendImage()
	{
	}
	
	private void LoadUserImage()
	{
	}

	public void RefreshData()
	{
		// Visibility is checked first. For example, with visibleIndex 5 and the current battle at
		// 3, the marker is invisible whatever its score.
		if( PlayerData.m_currentBattle < m_battleData.m_visibleIndex )
		{
			SetState( State.INVISIBLE );
		}
		else if( PlayerData.m_currentBattle == m_battleData.m_battleIndex && 
					PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore == 0 )
		{
			SetState( State.CURRENT );
		}
		else if( PlayerData.m_currentBattle == m_battleData.m_battleIndex && 
					PlayerData.m_battlesHistory[m_battleData.m_battleIndex-1].bestScore > 0 )
		{
			SetState( State.UNLOCKED );
		}
		else if( PlayerData.m_currentBattle > m_battleData.m_battleIndex )
		{
			SetState( State.UNLOCKED );
		}
		else
		{
			SetState( State.LOCKED );
		}
	}
}
