/*
 * Plays a scripted list of UFO actions in order. Initialize resets the index and starts the first
 * action. Each action lasts its node's time; once that has elapsed, Update calls NextAction, which
 * deactivates the UFO after the last node. DoAction teleports, animates or plays sounds for each
 * action type. A MOVE action is interpolated by Update over the same duration. Battle won, level
 * game over and battle over events all deactivate the UFO.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of the script: the action type, its duration in seconds, and a grid cell that ENTER and
/// MOVE turn into a world position.
/// </summary>
public class UFOBehaviourNode
{
    public UFOBehaviourType     type;
    public float                time;  
    public Grid2                position;
}

public class UFOEntity : GameEntity 
{
    /// <summary>
    /// Start time and length of the running action; Update compares them with Time.time to decide
    /// when to advance.
    /// </summary>
    public  float                   m_action_start;
    public  float                   m_action_duration;

    /// <summary>
    /// Index of the node that DoAction reads next; NextAction increments it only after DoAction has
    /// run.
    /// </summary>
    private int                     m_action_index;
    /// <summary>
    /// Set by Initialize; until then Update does nothing.
    /// </summary>
    private bool                    m_start;

    public List<UFOBehaviourNode>   m_behaviour;

    /// <summary>
    /// Interpolation state for a MOVE action: when it began, how long it takes, and the world-space
    /// start and end points.
    /// </summary>
    private bool                    m_is_moving;
    private float                   m_translate_start;
    private float                   m_translate_time;
    private Vector3                 m_current_origin3d;
    private Vector3                 m_current_target3d;

    public AudioSource m_audio_source_looping;
    public AudioSource m_audio_source_once;

    // Methods

    private void Update()
	{
		if (m_is_alive == false || m_start == false)
        {
            return;
		}
		
        if (m_is_moving)
		{
			// Evalculate distance...
			
			Vector3 current_position = transform.position;
			
			// Translate...
			
			float warp = (Time.time - m_translate_start) / m_translate_time;

            // Warp is the elapsed fraction of the move, clamped to 1 so the UFO stops on the
            // target. For example, a 2 s move started at t=10 gives warp 0.5 at t=11, which puts
            // the UFO halfway.
            warp = warp > 1.0f ? 1.0f : warp;	
			current_position = Vector3.Lerp(m_current_origin3d, m_current_target3d, warp);
			
			transform.position = current_position;			
		}

        // The move branch runs before this check. So on the frame that ends a MOVE action, the
        // clamped warp has already placed the UFO on its target before NextAction clears
        // m_is_moving.
        if (Time.time > m_action_start + m_action_duration)
        {
            NextAction();
        }
	}

    private void OnEnable()
    {
        EventManager.OnBattleWon += OnDayEnd;
        EventManager.OnLevelGameOver += OnDayEnd;
        EventManager.OnBattleOver += OnBattleOver;
    }

    private void OnDisable()
    {
        EventManager.OnBattleWon -= OnDayEnd;
        EventManager.OnLevelGameOver -= OnDayEnd;
        EventManager.OnBattleOver -= OnBattleOver;
    }

    private void Start()
	{	
        m_audio_source_looping  = UnityEx.FindChild(transform, "AudioSourceLooping", false).GetComponent<AudioSource>();
        m_audio_source_once     = UnityEx.FindChild(transform, "AudioSourceOnce", false).GetComponent<AudioSource>();
	}

	public override void Initialize()
	{		
        base.Initialize();

        // Reset and start...

        m_action_index = 0;
        m_start = true;

        // Starts node 0 immediately rather than waiting for the first Update.
        NextAction();
    }

    private void NextAction()
    {		
		// Cleared first so a finished MOVE stops interpolating, whatever the next node is.
		m_is_moving = false;

        // Past the last node the UFO deactivates instead of indexing out of range.
        if (m_action_index >= m_behaviour.Count)
        {
            SetInactive();
            return;
        }

        m_action_start = Time.time;
        // The duration is read before DoAction and the index is advanced after it, because
        // DoAction reads m_behaviour[m_action_index].
        m_action_duration	= m_behaviour[m_action_index].time;

        DoAction();

        ++m_action_index;
	}
	
    private void DoAction()
    {
        switch (m_behaviour[m_action_index].type)
        {
            case UFOBehaviourType.ENTER:                
                // ENTER teleports the UFO to the node's cell, using a 1x1 locator size, with no
                // interpolation.
                transform.position = NavigationGrid.GetLocator(m_behaviour[m_action_index].position, new Grid2(1, 1));
                m_animation.CrossFade("enter");
                // Stopping first makes the new one-shot sound replace any clip still playing on
                // the same source.
                SoundManager.StopSound(m_audio_source_once);
				SoundManager.PlaySound(m_audio_source_once, "UFO_ENTER", false, false, 0.0f);
                break;
			case UFOBehaviourType.EXIT:
				m_animation.CrossFade("exit");
                SoundManager.StopSound(m_audio_source_once);
				SoundManager.PlaySound(m_audio_source_once, "UFO_EXIT", false, false, 0.0f);
				break;
            case UFOBehaviourType.OPEN:
                m_animation.CrossFade("on");
                SoundManager.StopSound(m_audio_source_once);
                SoundManager.PlaySound(m_audio_source_once, "UFO_BEAM_START", false, false, 0.0f);
                break;
            case UFOBehaviourType.CLOSE:
                // CLOSE only plays the animation and starts no sound.
                m_animation.CrossFade("off");
                break;
            case UFOBehaviourType.MOVE:
                m_is_moving = true;

                m_translate_start = Time.time;
                m_translate_time = m_behaviour[m_action_index].time;
                // The move starts from the current position, so it continues from wherever the
                // previous action left the UFO.
                m_current_origin3d = transform.position;
                m_current_target3d = NavigationGrid.GetLocator(m_behaviour[m_action_index].position, new Grid2(1,1));
                break;
        }
    }
	
	private void OnDayEnd(BattleManager level)
	{		
		SetInactive();
	}

    private void OnBattleOver(BattleManager battle)
    {
        SetInactive();
    }
}
