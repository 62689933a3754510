using System;
using System.IO;
using UnityEngine;
using System.Xml.XPath;

public class GameManager : MonoBehaviour
{
	public const float SESSION_TIMEOUT	= 5.0f;
	public const string BATTLE_PARAM	= "Battle";

    // Expose essential/global managers via static reference
	public static GameManager instance	= null;

	public BaseAchievementsManager m_achievements;
	public SegmentsManager m_segmentManager;
    public PromotionsManager m_promotionsManager;
    public StoreManagerBase m_storeManager;
    public MenuManager m_menu;
    public MusicManager m_music;
    public AudioSource m_audio;

    public static bool DEBUG_ENABLED		= false;

    public DateTime m_pauseTime;
	public float m_sessionTime				= 0;

	void Awake()
	{
		try
		{
            // Use singleton idiom to assign member instance field
            if (instance)
            {
                DestroyImmediate(gameObject);
                return;
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }

			// Load global property and strings
			PropertiesManager.LoadExperienceProperties("Player/Player");
			PropertiesManager.LoadScoresProperties("Game/Scores");
			PropertiesManager.LoadTiLiXiaoHaoProperties("Game/TiLiXiaoHao");
            PropertiesManager.LoadGoldMultiplierProperties("Player/Player");

			LoadLanguages();

#if UNITY_ANDROID && !UNITY_EDITOR
			m_achievements = gameObject.AddComponent<AndroidAchievementsManager>();
			if (m_achievements != null)
            {
                m_achievements.Init();
            }
#endif
			m_segmentManager = FindObjectOfType(typeof(SegmentsManager)) as SegmentsManager;
            m_promotionsManager = FindObjectOfType(typeof(PromotionsManager)) as PromotionsManager;
            m_storeManager = GetComponentInChildren<StoreManagerBase>();
            
            ReviewManager.Init();
		}
		catch (Exception e)
		{
			Debug.Log("GameManager: Error loading components " + e);
		}
	}// end function Awake
	
	void Start()
	{
		Load();
	}// end function Start
	
	void Update()
	{	
		m_sessionTime += Time.deltaTime;
	}// end function Update
	
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (PlayerData.m_notificationsEnabled)
				LocalNotificationsController.SetupNotifications();
			
			m_pauseTime = System.DateTime.Now;
            
            // Save when the application is paused so progress is kept across a restart.
            PlayerData.Save();
		}
		else
		{
			if (m_pauseTime != DateTime.MinValue && (System.DateTime.Now.Subtract(m_pauseTime).TotalMinutes) >= SESSION_TIMEOUT)
			{
				EndSession();
				EventManager.RaiseOnSessionTimeout();
            }
		}
	}
	
	void OnApplicationQuit()
	{
		EndSession();

		// cleaning the game process
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	public void EndSession()
	{
		PlayerData.m_currentSession++;
		PlayerData.m_averageSessionDuration = ((PlayerData.m_averageSessionDuration * (PlayerData.m_currentSession - 1)) +
													m_sessionTime / 60.0f) / PlayerData.m_currentSession;
		m_sessionTime = 0.0f;
		PlayerData.Save();
	}

	public void Load()
	{
		GameSettings.Load();
		PriceData.Load();
		SoundManager.Load();
		m_music = FindObjectOfType(typeof(MusicManager)) as MusicManager;
        if (m_segmentManager != null)
        {
            m_segmentManager.Init();
			m_segmentManager.CheckPlayerSegment();
        }
    }

    #region Event handling ------------------------------------------
	void OnEnable()
	{
		EventManager.OnUIMenuButton		+= OnUIMenuButton;
	}
	
	void OnDisable()
	{
	    EventManager.OnUIMenuButton		-= OnUIMenuButton;
    }

	#endregion//Event handling
		
	public void OnUIMenuButton(MenuScreen screen, string button)
	{
    }

	public void EnterMenuScene(string screen = "ScreenMainMenu", string param = "")
	{
		m_menu.SetScreen(screen, param, true);
	}

	public void EnterGameScene(int battle)
	{
		instance.m_menu.SetScreen("ScreenGame", String.Format("{0},{1}", BATTLE_PARAM, battle), true);
		Time.timeScale = 1.0f;
	}

	public void LoadLanguages()
	{

        if (DEBUG_ENABLED)
        {
            Debug.Log("Selected language: " + PlayerData.m_language);
        }

        bool languageNotEnglish = (PlayerData.m_language != "English");
		
		// Always load English strings for testing purpouses, then load the given language over it
		StringManager.Instance.LoadDynamic("Strings/English/StoreText", languageNotEnglish);
		StringManager.Instance.LoadDynamic("Strings/English/GeneralText", languageNotEnglish);
		StringManager.Instance.LoadDynamic("Strings/English/Tutorial", languageNotEnglish);
        StringManager.Instance.LoadDynamic("Strings/English/Menu", languageNotEnglish);
		StringManager.Instance.LoadDynamic("Strings/English/Game", languageNotEnglish);
        
        if (languageNotEnglish)
        {
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/StoreText", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/GeneralText", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/Tutorial", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/Menu", PlayerData.m_language), false);
            StringManager.Instance.LoadDynamic(string.Format("Strings/{0}/Game", PlayerData.m_language), false);
        }
    }// end function LoadLanguages

	private void SaveScreenshot()
	{
		string fileOutputPath = Application.dataPath + "/Screenshots";

		if (!Directory.Exists(fileOutputPath))
		{
			Directory.CreateDirectory(fileOutputPath);
		}

		string fileName = String.Format("{0}/Romans_{1}_{2}.png", fileOutputPath, Constants.VersionString(), DateTime.Now.ToString("yyyyMMddHHmmss"));
		Application.CaptureScreenshot(fileName);
		Debug.Log(String.Format("Saved screenshot to '{0}'...", fileName));
	}// end function SaveScreenshot
}
