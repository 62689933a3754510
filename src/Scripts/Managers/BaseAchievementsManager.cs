using UnityEngine;

// The base of the platform achievements managers (sign-in and the achievements page).
// GameManager adds the platform's one (AndroidAchievementsManager) and calls Init; the main menu's Google button calls Show.
public class BaseAchievementsManager : MonoBehaviour
{
	public virtual void Init()
	{
	}

	public virtual void Show()
	{
	}
}
