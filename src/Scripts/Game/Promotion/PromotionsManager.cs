using UnityEngine;
using System.Collections.Generic;

public class PromotionsManager : MonoBehaviour 
{
	private const int PROMOTION_HISTORY_LIMIT = 10;

	private enum State
	{
		READY,
		SHOWING,
		DISABLED
	}

	private List <Promotion> m_idlePromotions;

	private List <Promotion> m_availablePromotions;

	private ScreenPromotion m_screen;

	private int m_timesPerSession;
	private int m_defaultTimesPerSession = 1;

	public void Awake()
	{	
		m_availablePromotions = new List<Promotion>();
		m_idlePromotions = new List<Promotion>();

		m_screen = FindObjectOfType (typeof(ScreenPromotion)) as ScreenPromotion;
	}

	public void OnEnable()
	{
		EventManager.OnSessionTimeout += this.OnSessionTimeout;
	}

	public void OnDisable()
	{
		EventManager.OnSessionTimeout -= this.OnSessionTimeout;
	}
	
	public void Start()
	{

	}

	public Promotion GetPromotion()
	{
		return null;

	}

	public void CheckPromotions()
	{

	}

	public void AddPromotion(Promotion promotion)
	{

	}

	public void SortPromotions()
	{

	}

	private void OnSessionTimeout()
	{
		
	}
}
