/*
 * Base for overlay animators. Start gathers every child UIAnimator into a dictionary keyed by
 * GameObject name and hides each one. While enabled, the object listens for global show, hide and
 * signal events and calls the matching virtual hook only when the event's id equals m_osf_id;
 * showing the ScreenMainMenu menu hides it at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base Overlay State Functionality.
/// This is the base class for any other OSF animator
/// </summary>
public class BaseOSF : MonoBehaviour
{
    protected Dictionary< string, UIAnimator > m_osf_components;
    /// <summary>
    /// Events carrying any other id are ignored.
    /// </summary>
    protected string m_osf_id = "base_pickup";
    
    #region Unity Loop
    public virtual void Start()
    {
        // Add throws if two child animators share a name, so names must be unique under this
        // object; subclasses look components up by these names.
        m_osf_components = new Dictionary<string, UIAnimator>();
        
        foreach( UIAnimator anim in GetComponentsInChildren<UIAnimator>() )
        {
            m_osf_components.Add( anim.name, anim );
            m_osf_components[anim.name].Hide();
        }
    }

    public virtual void OnEnable()
    {
        // Register for events
        EventManager.OnGUIShowOSF += HandleGUIShowOSF;
        EventManager.OnGUIHideOSF += HandleGUIHideOSF;
        EventManager.OnGUISignalOSF += HandleGUISignalOSF;
        EventManager.OnUIMenuShown += OnUIMenuShown;
    }

    public virtual void OnDisable()
    {
        // De-register for events
        EventManager.OnGUIShowOSF -= HandleGUIShowOSF;
        EventManager.OnGUIHideOSF -= HandleGUIHideOSF;
        EventManager.OnGUISignalOSF -= HandleGUISignalOSF;
        EventManager.OnUIMenuShown -= OnUIMenuShown;
    }
    
    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }

    public virtual void HideImmidiately()
    {
    }

    public virtual void Signal()
    {
    }
    
    public virtual void Update()
    {
    }

    #endregion

    #region Callbacks
    
    public virtual void HandleGUIShowOSF( string osf )
    {
        if( osf == m_osf_id )
        {
            Show();
        }
    }
    
    public virtual void HandleGUIHideOSF( string osf )
    {
        if( osf == m_osf_id )
        {
            Hide();
        }
    }
    
    public virtual void HandleGUISignalOSF( string osf )
    {
        if( osf == m_osf_id  )
        {
            Signal();
        }
    }

    private void OnUIMenuShown( MenuScreen screen )
    {
        if( screen.name == "ScreenMainMenu" )
        {
            HideImmidiately();
        }
    }

    #endregion
}
