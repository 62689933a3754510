/*
 * Adds a shield graphic to the base pickup overlay's sequence. On enter it fades in after a short
 * delay while pulsing in scale; on Signal it dims toward half alpha; on Hide it fades out from its
 * current alpha. Update waits until the exit fade's time has passed after the HIDE sequence began,
 * then hides the component and sets the sequence to NONE. Every step is skipped when no "Shield"
 * component is registered.
 */
using UnityEngine;

public class PickupOSFShield : BasePickupOSF
{
    private const float SHIELD_ENTER_ALPHA_START    = 0f;
    private const float SHIELD_ENTER_ALPHA_END      = 1f;
    private const float SHIELD_ENTER_ALPHA_TIME     = 0.5f;
    private const float SHIELD_ENTER_ALPHA_DELAY    = 0.15f;
    private const EasingType SHIELD_ENTER_EASING    = EasingType.LINEAR;

    /// <summary>
    /// The pulse scales the component from its m_start_scale to 1.1 times that over 0.75 s.
    /// </summary>
    private const float SHIELD_PULSE_SCALE = 1.1f;
    private const float SHIELD_PULSE_TIME = 0.75f;
    private const float SHIELD_PULSE_DELAY = 0.15f;
    private const EasingType SHIELD_PULSE_EASING = EasingType.IN_OUT_SINE;

    private const float SHIELD_SIGNAL_TIME = 0.167f;
    private const EasingType SHIELD_SIGNAL_EASING = EasingType.LINEAR;

    private const float SHIELD_EXIT_TIME = 0.25f;
    private const EasingType SHIELD_EXIT_EASING = EasingType.LINEAR;

    public PickupOSFShield()
    {
    }

    public override void Start()
    {
        base.Start();
        // Assigned after base.Start returns, so base.Start itself runs before this id is set.
        m_osf_id = "OSFPickupShield";
    }

    protected override void ShowEnter()
    {
        base.ShowEnter();

        if (m_osf_components.ContainsKey("Shield"))
        {
            m_osf_components["Shield"].Fade(PickupOSFShield.SHIELD_ENTER_ALPHA_START, PickupOSFShield.SHIELD_ENTER_ALPHA_END, PickupOSFShield.SHIELD_ENTER_ALPHA_TIME, PickupOSFShield.SHIELD_ENTER_ALPHA_DELAY, PickupOSFShield.SHIELD_ENTER_EASING);
            m_osf_components["Shield"].Scale(m_osf_components["Shield"].m_start_scale, m_osf_components["Shield"].m_start_scale * PickupOSFShield.SHIELD_PULSE_SCALE, PickupOSFShield.SHIELD_PULSE_TIME, 0.0f, PickupOSFShield.SHIELD_PULSE_EASING, 0, true);
        }


    }

    public override void Signal()
    {
        base.Signal();

        if (m_osf_components.ContainsKey("Shield"))
        {
            m_osf_components["Shield"].Fade(1.0f, 0.5f, PickupOSFShield.SHIELD_SIGNAL_TIME, 0.0f, PickupOSFShield.SHIELD_SIGNAL_EASING, 0, true);
        }
    }

    public override void Hide()
    {
        base.Hide();

        if (m_osf_components.ContainsKey("Shield"))
        {
            // Starting from the widget's current alpha avoids a jump when Hide interrupts the
            // enter or signal fade.
            m_osf_components["Shield"].Fade(m_osf_components["Shield"].m_widget.alpha, 0f, PickupOSFShield.SHIELD_EXIT_TIME, 0f, PickupOSFShield.SHIELD_EXIT_EASING);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override void HideImmidiately()
    {
        
        base.HideImmidiately();
        if (m_osf_components.ContainsKey("Shield"))
        {
            m_osf_components["Shield"].Hide();
        }
    }

    public void Update()
    {
        base.Update();

        // Relies on m_sequence_start_time being a Time.time value taken when HIDE began; resetting
        // to NONE makes this run only once per hide.
        if (m_sequence == PickupOSFSequence.HIDE && Time.time > (m_sequence_start_time + PickupOSFShield.SHIELD_EXIT_TIME))
        {
            if (m_osf_components.ContainsKey("Shield"))
            {
                m_osf_components["Shield"].Hide();
            }
            m_sequence = PickupOSFSequence.NONE;
        }
    }
}
