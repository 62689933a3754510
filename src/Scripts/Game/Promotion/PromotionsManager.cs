using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps promotions that have fired in priority order, and re-checks the others when a session
/// times out.
/// </summary>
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
		// the fired promotion of highest priority whose dates hold today
		System.DateTime now = System.DateTime.Now;
		foreach (Promotion promotion in m_availablePromotions)
		{
			// The list is kept sorted by descending priority, so the first match wins. Both date
			// bounds are inclusive and use local time.
			if (promotion != null && promotion.startDate <= now && now <= promotion.endDate)
			{
				return promotion;
			}
		}
		return null;

	}

	public void CheckPromotions()
	{
		// every promotion in the scene that has not fired yet checks its conditions again
		m_idlePromotions.Clear();
		// FindObjectsOfType returns only active objects, so promotions on inactive objects are not
		// re-checked.
		foreach (Object found in FindObjectsOfType(typeof(Promotion)))
		{
			Promotion promotion = found as Promotion;
			if (promotion != null && !m_availablePromotions.Contains(promotion))
			{
				m_idlePromotions.Add(promotion);
			}
		}

		// This iterates over a copy because a firing condition calls AddPromotion, which removes
		// from m_idlePromotions mid-loop.
		foreach (Promotion promotion in m_idlePromotions.ToArray())
		{
			promotion.CheckConditions();
		}
	}

	public void AddPromotion(Promotion promotion)
	{
		// Null and already-added promotions are ignored.
		if (promotion == null || m_availablePromotions.Contains(promotion))
		{
			return;
		}

		m_idlePromotions.Remove(promotion);
		m_availablePromotions.Add(promotion);
		SortPromotions();
	}

	public void SortPromotions()
	{
		// highest priority first; equal priorities keep the order they fired in
		List<Promotion> sorted = new List<Promotion>(m_availablePromotions.Count);
		foreach (Promotion promotion in m_availablePromotions)
		{
			int index = 0;
			// Ties go after existing entries. For example, fired priorities 5a, 9, 5b sort to 9,
			// 5a, 5b.
			while (index < sorted.Count && sorted[index].priority >= promotion.priority)
			{
				index++;
			}
			sorted.Insert(index, promotion);
		}
		m_availablePromotions = sorted;
	}

	private void OnSessionTimeout()
	{
		// a new session: session counts and balances may have changed
		CheckPromotions();
	}
}
