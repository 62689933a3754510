/*
 * A single instance that persists across scenes and records which UILabels hold non-ASCII text. At
 * Start, if PlayerData.m_language is one of the four listed languages, every UILabel found in the
 * scene goes through LocalizeLabel; other code calls LocalizeLabel(s) directly. A label is
 * recorded at most once, when its text is not pure ASCII after the listed characters are removed.
 */
using System.Collections.Generic;
using System.Text;

public class I18NManager : UnityEngine.MonoBehaviour 
{	
	private static readonly List<string> LANGUAGES = new List<string>(){"Korean", "Simplified Chinese", "Japanese", "Russian"};
	
	/// <summary>
	/// Characters removed before the ASCII test; for example, "©Game" counts as ASCII.
	/// </summary>
	private static string[] CHARS_TO_REMOVE = { "©" }; 
	
    public static I18NManager instance;
    public UIFont m_systemFont;
	private static Dictionary<string, int> dd;

    public void Awake()
    {
        // A later duplicate is destroyed at once, so the first instance stays.
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
	
	public void Start()
	{					
		AddSystemFont(); 
	}
	
	public void AddSystemFont() 
	{
		if (LANGUAGES.Contains(PlayerData.m_language)) 
		{	
			UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[]; 
			LocalizeLabels(labels); 
		}
	}
	
	public bool ContainsOnlyASCII(string input)
	{	
		foreach (string charToRemove in CHARS_TO_REMOVE)
		{
			input = input.Replace(charToRemove, string.Empty);	
		}
		
		// Encoding.ASCII turns each non-ASCII character into '?', so the round trip matches the
		// input only for pure ASCII; for example, "Héllo" becomes "H?llo" and the method returns
		// false.
		string removeNonASCII = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(input));
		if (removeNonASCII == input)
		{
			return true; 
		}

		return false; 
	}
	
	/// <summary>
	/// Keeps a label from being processed twice.
	/// </summary>
	private List<UILabel> m_localized = new List<UILabel>(); 
	public void LocalizeLabels(UILabel[] labels)
	{
		if(labels != null)
		{
			for (int i = 0; i < labels.Length; i++)
			{	
				LocalizeLabel(labels[i]);
			}
		}
	}
	
	/// <summary>
	/// The label and its text must not be null.
	/// </summary>
	public void LocalizeLabel(UILabel label)
	{   
		if ( !ContainsOnlyASCII(label.text) &&  !m_localized.Contains(label) )
		{
			float scale = GetScaleModifierForLabel(label.gameObject.name);
			
			m_localized.Add(label);
		}
	}
	
	/// <summary>
	/// Multiplier chosen by label object name, with 1 for any name not listed; for example,
	/// "TitlePause" gives 0.7.
	/// </summary>
	private float GetScaleModifierForLabel(string labelName)
	{	
		float scale = 1;
		
		switch ( labelName )
		{
			case "TitleAbout":
				scale = 0.5f;
				break;
			case "TitleCredits":
			case "TitleOptions":
			case "TitlePause":
				scale = 0.7f;
				break;
			case "ScreenTitle":
				scale = 0.5f;
				break;
			case "LabelCopyrights":
				scale = 1.5f;
				break;
			case "ItemDescriptionLabel":
				scale = 1.8f;
				break;
			case "BattleWonLabel":
				scale = 0.5f;
				break;
			case "FacebookBonusAreaLabel":
			case "TwitterBonusAreaLabel":
				scale = 1.6f;
				break;
		}
		
		return scale;
	}
}
