// Stand-in for AndroidAchievementsManager (Google Play Games sign-in and achievements page on Android): not rebuilt.
// Init and Show do nothing on a service; they keep that they were called.
using UnityEngine;

public class AndroidAchievementsManager : BaseAchievementsManager
{
	public int m_initCalls = 0;
	public int m_showCalls = 0;

	public override void Init()
	{
		base.Init();
		m_initCalls++;
	}

	public override void Show()
	{
		m_showCalls++;
	}
}
