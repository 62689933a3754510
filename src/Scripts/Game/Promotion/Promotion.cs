/*
 * Builds one promotion from an XML node. Each condition element becomes a condition component on
 * its own child GameObject, and the promotion subscribes to that component's fire event. Init must
 * follow Awake, which creates the list that FromXML fills; FromXML checks the conditions once and
 * then marks the promotion READY, which activates them. The first condition that fires calls
 * Activate, which hands the promotion to PromotionsManager (sorted there by priority) and marks it
 * DONE, deactivating its conditions. The image comes from a local cache or is downloaded and
 * cached; PerformAction carries out the offer or link.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class Promotion : MonoBehaviour 
{
	public enum Type
	{
		OFFER,
		REWARD,
		LINK
	}

	private enum State
	{
		INACTIVE,
		READY,
		DONE
	}

	/// <summary>
	/// Starts as INACTIVE, the enum's first value; in DONE, CheckConditions skips every condition.
	/// </summary>
	private State m_state;

	private Promotion.Type m_type;

	/// <summary>
	/// Filled from the comma-separated segment_id attribute, e.g. "vip,new" gives two entries,
	/// which ContainsSegmentID matches against PlayerData.m_playerSegment.
	/// </summary>
	private string[] m_segmentId;

	private List<BasePromotionCondition> m_addConditions;

	private string m_id;
	/// <summary>
	/// PromotionsManager.SortPromotions orders fired promotions by this value, highest first.
	/// </summary>
	public int priority
	{
		get{ return m_priority;}
	}

	private DateTime m_startDate;
	private DateTime m_endDate;

	private int m_priority;

	private int m_maxPerDay;

	private bool m_multipleUsage;

	private string m_buttonTextID;

	private string m_imageUrl;
	/// <summary>
	/// Text after the last '/' of m_imageUrl, used as the cache file name:
	/// "images/promo/banner.png" gives "banner.png"; text with no '/' is used whole.
	/// </summary>
	private string m_imageLocalPath;
	/// <summary>
	/// Null until the cached image is found or a download succeeds.
	/// </summary>
	private Texture2D m_texture;

	private string m_iosID;
	private string m_androidID;

	private string m_rewardType;
	private int m_rewardAmount;

	private string m_linkUrl;

	/// <summary>
	///  PUBLIC METHODS
	/// </summary>
	public void Awake()
	{
		// Must exist before Init, since FromXML adds to it and SetState and OnDisable walk it.
		m_addConditions = new List<BasePromotionCondition>();
	}

	public void Start()
	{

	}

	public void OnEnable()
	{

	}

	/// <summary>
	/// Unhooks Activate so a condition that fires after the promotion is disabled no longer calls
	/// back into it.
	/// </summary>
	public void OnDisable()
	{
		if(m_addConditions != null && m_addConditions.Count > 0)
		{
			foreach (BasePromotionCondition condition in m_addConditions)
				condition.OnTriggerFired -= Activate;
		}
	}

	public void Update()
	{
		switch (m_state)
		{
			case State.READY:
			break;
			
			case State.DONE:
			break;
		}
	}

	/// <summary>
	/// Entering READY moves each INITIAL condition to ACTIVE (BasePromotionCondition.Activate
	/// ignores other states); entering DONE moves every condition not yet DONE to DONE.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;

		switch(m_state)
		{
			case State.READY:
				foreach (BasePromotionCondition condition in m_addConditions)
					condition.Activate();
				break;
			case State.DONE:
				foreach (BasePromotionCondition condition in m_addConditions)
					condition.Deactivate();
				break;
		}
	}

	/// <summary>
	/// Handler for every condition's OnTriggerFired; the firing condition itself is not used. It
	/// registers with the manager only if GameManager has one, then finishes the promotion.
	/// </summary>
	private void Activate(BasePromotionCondition condition)
	{
		if(GameManager.instance.m_promotionsManager != null)
			GameManager.instance.m_promotionsManager.AddPromotion(this);

		SetState (State.DONE);
	}

	public string id
	{
		get{ return m_id;}
	}

	public int maxPerDay
	{
		get{ return m_maxPerDay;}
	}

	public bool multipleUsage
	{
		get{ return m_multipleUsage;}
	}

	public string buttonTextID
	{
		get{ return m_buttonTextID;}
	}

	public void Init(XElement node)
	{
		FromXML (node);
	}

	private void FromXML(XElement xml)
	{
		m_id = XMLHelper.GetAttributeString (xml, "id", string.Empty);

		string type = XMLHelper.GetAttributeString (xml, "type", string.Empty);
		// An unknown or missing type leaves m_type as it was, OFFER on a fresh component.
		switch (type) 
		{
		case "OFFER":
			m_type = Promotion.Type.OFFER;
			break;
		case "REWARD":
			m_type = Promotion.Type.REWARD;
			break;
		case "LINK":
			m_type = Promotion.Type.LINK;
			break;
		}
		
		m_segmentId = XMLHelper.GetAttributeString (xml, "segment_id", string.Empty).Split (',');

		m_startDate = DateTime.Parse(XMLHelper.GetAttributeString (xml, "start_date", string.Empty));
		m_endDate = DateTime.Parse(XMLHelper.GetAttributeString (xml, "end_date", string.Empty));

		m_priority = XMLHelper.GetAttributeInt (xml, "priority", 0);

		m_maxPerDay = XMLHelper.GetAttributeInt (xml, "max_per_day", 0);

		m_multipleUsage = XMLHelper.GetAttributeBool (xml, "multiple_usage",false);

		m_buttonTextID = XMLHelper.GetAttributeString (xml, "button_text_id", string.Empty);
				
		m_imageUrl = XMLHelper.GetAttributeString (xml, "image", string.Empty);

		string[] arrayURL = m_imageUrl.Split('/');
		m_imageLocalPath = arrayURL[arrayURL.Length - 1];

		m_texture = LocalImagesManager.m_instance.GetImage(m_imageLocalPath, PlayerData.m_dataVersion);

		if(m_texture == null)
			StartCoroutine(LoadImage(m_imageUrl));

		// Only the chosen type's attributes are read; the others stay null or 0.
		switch(m_type)
		{
			case Type.OFFER:
				
				m_iosID = XMLHelper.GetAttributeString (xml, "ios_store_id", string.Empty);
				m_androidID = XMLHelper.GetAttributeString (xml, "android_store_id", string.Empty);

			break;

			case Type.REWARD:
			
				m_rewardType = XMLHelper.GetAttributeString (xml, "item_type", string.Empty);
				m_rewardAmount = XMLHelper.GetAttributeInt(xml, "item_amount", 0);

			break;

			case Type.LINK:
			
				m_linkUrl = XMLHelper.GetAttributeString (xml, "link", string.Empty);

			break;
		}
				
		System.Collections.Generic.IEnumerable<XElement> requiredConditions = XMLHelper.GetElements ("conditions/condition", xml);
		
		foreach (var condition in requiredConditions) 
		{
			string conditionType = XMLHelper.GetAttributeString (condition, "type", string.Empty);
			// Named from the lowercased type plus the condition id, e.g. type MIN_SESSION_COUNT
			// with id 3 gives "min_session_count3".
			GameObject conditionObject = new GameObject(string.Format("{0}{1}", conditionType.ToLower(), XMLHelper.GetAttributeString (condition, "id", string.Empty)));
		
			switch (conditionType.ToLower()) 
			{
				case "min_session_count":
					conditionObject.AddComponent<MinSessionCountPromotionCondition>();
				break;

				case "session_count_range":
					conditionObject.AddComponent<SessionCountRangePromotionCondition>();
				break;

				case "below_balance":
					conditionObject.AddComponent<BelowBalancePromotionCondition>();
				break;

				case "above_balance":
					conditionObject.AddComponent<AboveBalancePromotionCondition>();
				break;

				case "balance_range":
					conditionObject.AddComponent<BalanceRangePromotionCondition>();
				break;

				
				case "player_level_range":
					conditionObject.AddComponent<PlayerLevelRangePromotionCondition>();
				break;

				case "time_from_promotion":
					conditionObject.AddComponent<TimeFromOtherPromotionCondition>();
				break;

				// An unknown type discards the new object, and continue moves on to the next
				// condition element, skipping the setup below.
				default:
					Destroy(conditionObject);
				continue;
			}
			
			// Activate is subscribed before Init and the first check so that a condition already
			// met still reaches it; Reset puts the condition in INITIAL so that SetState(READY)
			// can activate it.
			conditionObject.transform.parent = transform;
			BasePromotionCondition addCondition = conditionObject.GetComponent<BasePromotionCondition>();
			addCondition.OnTriggerFired += Activate;
			addCondition.Reset();
			addCondition.Init (condition);
			m_addConditions.Add (addCondition);	
		}

		// Runs while the conditions are still INITIAL, so a condition already met fires here.
		CheckConditions ();
		SetState (State.READY);
	}

	public void CheckConditions()
	{
		// Stops at the first condition that returns true; a condition returns true both when it
		// fires and when it is already DONE.
		if (m_state != State.DONE)
		{
			foreach (BasePromotionCondition addCondition in m_addConditions) 
			{
				if (addCondition.CheckCondition()) 
					break;
			}
		}
	}

	public DateTime endDate
	{
		get{ return m_endDate;}
	}

	public DateTime startDate
	{
		get{ return m_startDate;}
	}

	IEnumerator LoadImage(string url)
	{
		WWW www = new WWW(url);

		yield return www;

		// Failures are only logged, leaving m_texture null.
		if (www.error != null)
		{
			if(GameManager.DEBUG_ENABLED)
				Debug.Log("Promotion: Error downloading image " + www.error);
		}
		else
		{
			// The downloaded image is loaded into this texture, which is then saved under
			// m_imageLocalPath and the data version so that later GetImage calls find it.
			m_texture = new Texture2D(1366, 768);			
			www.LoadImageIntoTexture(m_texture);
			
			// Download image to persistent data path
			LocalImagesManager.m_instance.SaveImage(m_texture, m_imageLocalPath, PlayerData.m_dataVersion);
		}

		www.Dispose();
	}


	public void PerformAction()
	{
		switch (m_type)
		{
			// Opens the armory screen and buys the item by the Android store id.
			case Type.OFFER:			
				MenuManager.instance.SetScreen("ScreenArmory", string.Empty, true);
				(MenuManager.instance.GetScreen("ScreenArmory") as ScreenArmory).BuyRealMoneyItem(m_androidID);
				break;
			
			case Type.REWARD:

				if(m_rewardType == "CRYSTALS")
				{
				}
				else if(m_rewardType == "GOLD")
				{
				}

				break;
			
			case Type.LINK:
			
				Application.OpenURL(m_linkUrl);
			
				break;
		}	
	}

	public bool ContainsSegmentID()
	{
		// True as soon as one of this promotion's segment ids is among the player's segments,
		// which SegmentsManager.CheckPlayerSegment fills.
		foreach (string segmentId in m_segmentId)
			if(PlayerData.m_playerSegment.Contains(segmentId))
				return true;

		return false;
	}

	public Texture2D imageTexture
	{
		get {return m_texture;}
	}


}
