/*
 * Logs leaderboard requests and callback results. Start calls Authenticate, and both the show and
 * submit paths log only when GameManager.DEBUG_ENABLED and m_printMessages are true, then check
 * m_authenticated.
 */
using UnityEngine;
public class LeaderboardsManager : MonoBehaviour
{
	
	private const string  m_id = "RomansLeaderBoard";
	private bool m_authenticated = false;
	public bool m_printMessages = false;
	
	public void OnEnable()
	{

		
	}
	

	public void OnDisable()
	{

	}

	void Start()
	{
		Authenticate();
	}
	
	
	void Update() 
	{

	}
	
	public void Authenticate()
	{
		if(GameManager.DEBUG_ENABLED && m_printMessages)
		{
			Debug.Log("LeaderBoards: Authenticate");
		}

	}

	public void ShowLeaderboards()
	{
		if(GameManager.DEBUG_ENABLED && m_printMessages)
		{
			Debug.Log("LeaderBoards: Show LeaderBoards");
		}
		
		if(m_authenticated)
		{
				
		}
	}

	public void SubmitScore(int score)
	{
		if(GameManager.DEBUG_ENABLED && m_printMessages)
		{
			Debug.Log(string.Format("LeaderBoards: submit score: {0}", score.ToString()));
		}
		
		
		if (m_authenticated)
		{

		}
	}
	
	/// <summary>
	/// Authentication callback; it is the only method that sets the flag, and nothing in this class
	/// clears it.
	/// </summary>
	public void OnPlayerAuthenticated()
	{
		m_authenticated = true;
	}
	
	/// <summary>
	/// The failure callbacks log always, whatever m_printMessages is, appending the message they
	/// receive.
	/// </summary>
	public void OnPlayerFailedToAuthenticate(string obj)
	{
		Debug.Log("LeaderBoards: Auth failed" + obj );
	}
	
	public void OnReportScoreFailed(string obj)
	{
		Debug.Log("LeaderBoards: Report failed" + obj );
	}
	
	public void OnReportScoreFinished(string obj)
	{
		Debug.Log("LeaderBoards: Report success" + obj);
	}

	
}
