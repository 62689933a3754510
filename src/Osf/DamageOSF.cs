using UnityEngine;

/// <summary>
/// An overlay indicating the player has taken damage
/// </summary>
public class DamageOSF : BaseOSF 
{		
    public const float ALPHA_START  = 1.0f;
    public const float ALPHA_END    = 0.0f;
    public const float ALPHA_TIME   = 0.3f;
    public const EasingType ALPHA_EASING = EasingType.LINEAR;    
    
    public DamageOSF()
    {
        m_osf_id = "damage_osf";
    }
    
    /// <summary>
    /// Called when the script is being enabled
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        // Paired with the unsubscribe in OnDisable, so only enabled overlays react to damage.
        EventManager.OnPlayerTookDamage += HandlePlayerTookDamage;
    }
    
    /// <summary>
    /// Called when the script is being disabled
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
        
        EventManager.OnPlayerTookDamage -= HandlePlayerTookDamage;
    }

    public void HandlePlayerTookDamage(PlayerWall wall)
    {
        Show();        
    }
		
	/// <summary>
	/// Every hit restarts the vignette at full alpha and fades it to 0 over 0.3 s.
	/// </summary>
	public override void Show()
    {
        base.Show();
        
        // With no component map or no "Vignette" entry, only base.Show runs.
        if (m_osf_components != null && m_osf_components.ContainsKey("Vignette"))
        {
            m_osf_components["Vignette"].Fade(1.0f, 0.0f, DamageOSF.ALPHA_TIME, 0, EasingType.LINEAR);
        }              
    }
}
