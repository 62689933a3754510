/*
 * Turns FingerGestures touch callbacks into game input events: a tap on the clickable field raises
 * a one-point event, a fast drag raises a two-point swipe event, and a long press raises
 * three-point events that follow the finger until it lifts, when a void event ends it. Each
 * handler raycasts from Camera.main against the clickable-area physics layer, so EventManager
 * receives world hit points rather than screen positions. Swipe candidates are finger ids kept in
 * two lists that the down, move, up and long-press handlers share. Start must run first, since it
 * creates those lists and reads the swipe thresholds from the Game/Input file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

public class InputManager : MonoBehaviour {

    /// <summary>
    /// Finger ids that went down over the clickable area and may still become a swipe.
    /// </summary>
    List<int> m_tracked_swipe;
    /// <summary>
    /// Finger ids that have already raised a swipe; kept until the finger lifts so one touch raises
    /// at most one swipe.
    /// </summary>
    List<int> m_processed_swipe;
    /// <summary>
    /// Longest time in seconds, counted from the finger's start, in which a drag can still count as
    /// a swipe.
    /// </summary>
    float m_swipe_timeout;
    float m_swipe_velocity;
    float m_swipe_distance;
    float m_swipe_angle;
    float m_swipe_clamp_near;
    float m_swipe_clamp_far;


    GameEntity m_layer_all;
    GameEntity m_layer_field;
    GameEntity m_bounds_left;
    GameEntity m_bounds_right;
    GameEntity m_bounds_far;

    Vector3 m_all_scale;
    float m_all_offset;
    Vector3 m_field_scale;
    float m_field_offset;
    Vector3 m_ground_scale;
    float m_ground_offset;
    bool m_display_debug;

    /// <summary>
    /// Id of the finger held in a long press, or -1 when there is none; moves of this finger stream
    /// three-point events.
    /// </summary>
    int m_tetriary_finger_index = -1;

    #region GUI Events
    public Camera m_guiCamera;
    public int m_guiLayer;
    #endregion

    #region Methods
    /// <summary>
    /// Reads every threshold and scale from the XML, parsing with the invariant culture so a value
    /// such as 0.5 is read the same whatever the device locale.
    /// </summary>
    private void Load(XDocument xml) {
        XElement element = XMLHelper.GetElement("input/params/swipe/distance", xml);
        m_swipe_distance = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/params/swipe/timeout", xml);
        m_swipe_timeout = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/params/swipe/velocity", xml);
        m_swipe_velocity = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/params/swipe/maxangle", xml);
        m_swipe_angle = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/params/swipe/clamp/near", xml);
        m_swipe_clamp_near = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/params/swipe/clamp/far", xml);
        m_swipe_clamp_far = float.Parse(element.Value, CultureInfo.InvariantCulture);


        // Each layer's scale keeps y at 1 and takes only x and z from the file.
        element = XMLHelper.GetElement("input/layers/input/x", xml);
        float x = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/layers/input/z", xml);
        float z = float.Parse(element.Value, CultureInfo.InvariantCulture);
        m_all_scale = new Vector3(x, 1f, z);
        element = XMLHelper.GetElement("input/layers/input/offset", xml);
        m_all_offset = float.Parse(element.Value, CultureInfo.InvariantCulture);

        element = XMLHelper.GetElement("input/layers/field/x", xml);
        x = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/layers/field/z", xml);
        z = float.Parse(element.Value, CultureInfo.InvariantCulture);
        m_field_scale = new Vector3(x, 1f, z);
        element = XMLHelper.GetElement("input/layers/field/offset", xml);
        m_field_offset = float.Parse(element.Value, CultureInfo.InvariantCulture);

        element = XMLHelper.GetElement("input/layers/ground/x", xml);
        x = float.Parse(element.Value, CultureInfo.InvariantCulture);
        element = XMLHelper.GetElement("input/layers/ground/z", xml);
        z = float.Parse(element.Value, CultureInfo.InvariantCulture);
        m_ground_scale = new Vector3(x, 1f, z);
        element = XMLHelper.GetElement("input/layers/ground/offset", xml);
        m_ground_offset = float.Parse(element.Value, CultureInfo.InvariantCulture);

        // The debug element is optional, and only the exact lowercase strings true, on or yes turn
        // it on; any other value leaves the flag false.
        element = XMLHelper.GetElement("input/debug", xml);
        if (element != null) {
            if (element.Value == "true" || element.Value == "on" || element.Value == "yes") {
                m_display_debug = true;
            }
        }
    }
    #endregion

    // Use this for initialization
    void Start() {
        // The lists are created here, so Reset and the finger handlers depend on Start having run.
        m_tracked_swipe = new List<int>();
        m_processed_swipe = new List<int>();

        // Assumes the FileManager singleton already exists when this Start runs.
        XDocument xml = FileManager.m_instance.GetFile("Game/Input");
        Load(xml);

        // if we are in a scene with the mainmenu, we need to set some gui stuff
        if (FindObjectOfType(typeof(MenuManager)) != null) {
            // The filter set below raycasts with this camera and layer, so both must be assigned
            // before the filter is installed.
            m_guiLayer = LayerMask.NameToLayer("NGUI");
            m_guiCamera = UICamera.FindCameraForLayer(m_guiLayer).camera;
            // Installed only in scenes that contain a MenuManager; elsewhere no touches are
            // filtered for GUI hits.
            FingerGestures.GlobalTouchFilter = FingerGesturesGlobalFilter;
        }
    }

    /// <summary>
    /// Each subscription here is undone in OnDisable so a disabled object gets no gesture
    /// callbacks.
    /// </summary>
    void OnEnable() {
        FingerGestures.OnFingerTap += this.HandlePrimary;
        FingerGestures.OnFingerDown += this.HandleFingerDown;
        FingerGestures.OnFingerUp += this.HandleFingerUp;
        FingerGestures.OnFingerMove += this.HandleFingerMove;
        FingerGestures.OnFingerLongPress += this.HandleTetriary;
    }

    void OnDisable() {
        FingerGestures.OnFingerTap -= this.HandlePrimary;
        FingerGestures.OnFingerDown -= this.HandleFingerDown;
        FingerGestures.OnFingerUp -= this.HandleFingerUp;
        FingerGestures.OnFingerMove -= this.HandleFingerMove;
        FingerGestures.OnFingerLongPress -= this.HandleTetriary;
    }

    #region Event handlers
    /// <summary>
    /// A tap raises an event only when the ray hits a collider tagged as clickable field; hits on
    /// other colliders on the layer do nothing.
    /// </summary>
    public void HandlePrimary(int fingerId, Vector2 position) {
        if (Camera.main != null) {
            Ray ray = Camera.main.ScreenPointToRay(position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
                if (hit.collider.CompareTag(Constants.tagClickableField)) {
                    EventManager.RaiseOnInputOneVector(hit.point);
                }
            }
        }
    }

    /// <summary>
    /// Any hit on the clickable layer, whatever its tag, makes the finger a swipe candidate.
    /// </summary>
    void HandleFingerDown(int fingerID, Vector2 position) {
        if (Camera.main != null) {
            Ray ray = Camera.main.ScreenPointToRay(position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
                m_tracked_swipe.Add(fingerID);
            }
        }
    }

    /// <summary>
    /// Lifting the long-press finger raises the void event that ends the three-point stream, then
    /// clears the finger from both swipe lists.
    /// </summary>
    void HandleFingerUp(int fingerID, Vector2 position, float time) {
        if (m_tetriary_finger_index == fingerID) {
            m_tetriary_finger_index = -1;
            EventManager.RaiseOnInputVoid();
        }
        if (m_tracked_swipe.Contains(fingerID)) {
            m_tracked_swipe.Remove(fingerID);
        }
        if (m_processed_swipe.Contains(fingerID)) {
            m_processed_swipe.Remove(fingerID);
        }
    }

    /// <summary>
    /// A single move can both update a long press and test for a swipe; the long-press part runs
    /// first so the early return below cannot skip it.
    /// </summary>
    void HandleFingerMove(int fingerID, Vector2 position) {
        if (Camera.main != null) {
            FingerGestures.Finger finger = FingerGestures.GetFinger(fingerID);

            // While held, the long press raises a three-point event on the field, or the void
            // event when the finger is off the field or off the layer.
            if (m_tetriary_finger_index == fingerID) {
                Ray moveRay = Camera.main.ScreenPointToRay(finger.Position);
                RaycastHit moveHit;
                if (Physics.Raycast(moveRay, out moveHit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
                    if (moveHit.collider.CompareTag(Constants.tagClickableField)) {
                        EventManager.RaiseOnInputThreeVector(moveHit.point);
                    }
                    else {
                        EventManager.RaiseOnInputVoid();
                    }
                }
                else {
                    EventManager.RaiseOnInputVoid();
                }
            }

            // Only fingers still tracked and not yet processed are tested, so a finger that
            // already swiped or became a long press is skipped.
            if (!m_processed_swipe.Contains(fingerID) && m_tracked_swipe.Contains(fingerID)) {
                // Elapsed seconds since the finger went down; above the timeout the finger can no
                // longer swipe during this touch.
                float currentTime = Time.time - finger.StarTime;
                if (currentTime > m_swipe_timeout) {
                    return; // No go, it's too slow to be a swipe!
                }
                // Average speed must beat the velocity threshold and the distance must beat the
                // distance threshold; for example 200 pixels in 0.25 s gives 800 per second, which
                // passes a velocity of 500 only if the distance threshold is below 200.
                if (finger.DistanceFromStart / currentTime > m_swipe_velocity && finger.DistanceFromStart > m_swipe_distance) {
                    Ray startRay = Camera.main.ScreenPointToRay(finger.StartPosition);
                    RaycastHit startHit;
                    Ray endRay = Camera.main.ScreenPointToRay(finger.Position);
                    RaycastHit endHit;
                    if (Physics.Raycast(startRay, out startHit, Mathf.Infinity, Constants.physicsLayerClickableArea) &&
                        Physics.Raycast(endRay, out endHit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {

                        // A swipe whose world direction points almost straight along negative z,
                        // with a z component of -0.97 or less (within about 14 degrees), raises
                        // nothing and stays tracked, so a later move of the same finger can still
                        // qualify.
                        Vector3 dir = (endHit.point - startHit.point).normalized;
                        // check if we are hitting the wall, disable the ground spell
                        if (dir.z > -0.97f) {

                            // firing a swipe via a delegate.
                            EventManager.RaiseOnInputTwoVector(startHit.point, endHit.point);
                            // Moving the id from tracked to processed stops further swipe events
                            // for this touch until the finger lifts.
                            m_processed_swipe.Add(fingerID);
                            m_tracked_swipe.Remove(fingerID);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A long press removes the finger from swipe tracking so dragging it afterwards cannot fire a
    /// swipe, and records it so HandleFingerMove follows it.
    /// </summary>
    void HandleTetriary(int fingerId, Vector2 position) {
        if (Camera.main != null) {
            if (m_tracked_swipe.Contains(fingerId)) {
                m_tracked_swipe.Remove(fingerId);
            }
            m_tetriary_finger_index = fingerId;
            // LaunchLightning at location
            Ray ray = Camera.main.ScreenPointToRay(position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, Constants.physicsLayerClickableArea)) {
                if (hit.collider.CompareTag(Constants.tagClickableField)) {
                    EventManager.RaiseOnInputThreeVector(hit.point);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns false, which blocks the touch, when any enabled collider on an active object of the
    /// GUI layer lies within 100 units of the GUI camera under the touch point.
    /// </summary>
    public bool FingerGesturesGlobalFilter(int fingerIndex, Vector2 position) {

        Ray guiRay = m_guiCamera.ScreenPointToRay( position );   
        // The mask 1 shifted by the layer index limits the ray to the single GUI layer.
        RaycastHit[] hits = Physics.RaycastAll(guiRay, 100.0f,  1 << m_guiLayer );  
            
        foreach( RaycastHit go in hits ) {
            if ( go.collider.enabled && go.collider.gameObject.active ) {
                return false;
            }
        }   
        return true;
    }

    /// <summary>
    /// The null checks let this run before Start has created the lists.
    /// </summary>
    public void Reset() {
        if (m_tracked_swipe != null) {
            m_tracked_swipe.Clear();
        }
        if (m_processed_swipe != null) {
            m_processed_swipe.Clear();
        }
    }
}
