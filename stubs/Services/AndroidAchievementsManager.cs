// Stand-in for AndroidAchievementsManager (Google Play Games sign-in and achievements page on Android): not rebuilt.
// Init and Show do nothing on a service.
using UnityEngine;

public class AndroidAchievementsManager : BaseAchievementsManager
{
	public override void Init()
	{
	}

	public override void Show()
	{
	}
}
