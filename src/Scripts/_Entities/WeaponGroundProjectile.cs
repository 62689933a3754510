/*
 * Ground-rolling projectile shared by the earth, fire and water variants. Initialize measures the
 * mesh and collider, FromProperties sets roll time and spawn density, and ReleaseProjectile fits
 * start and end points on the line through the target, stretches the mesh between them and enters
 * ROLLING. Update then sweeps the texture offset, child mesh and collider from an offset start to
 * rest over m_rollingDuration seconds, switches to LINGER, and deactivates after m_lingerDuration.
 * In ROLLING and LINGER, ReleaseIcicle spawns pooled pieces along the path at a fixed interval.
 * SetInactive returns those pieces and restores scale, rotation and collider.
 */
using UnityEngine;

public partial class WeaponGroundProjectile : GameEntity
{
    protected const float UV_START_POINT = -0.994f;

    protected enum PROJECTILE_STATE { IDLE, ROLLING, LINGER }

    protected float m_rollingCurrentValue;
    protected float m_timer = 0.0F;

    protected float m_rollingDuration = 5.0F;
    protected Renderer m_renderer;
    protected float m_lingerDuration = 0.0F;

    protected Vector3 m_releaseStartPoint = Vector3.zero;
    protected Vector3 m_releaseEndPoint = Vector3.zero;

    // States
    protected PROJECTILE_STATE m_state = PROJECTILE_STATE.IDLE;

    // Dynamic Properties
    protected string SOUND_ID_PROJECTILE_RELEASE;
    protected string SOUND_ID_PROJECTILE_HIT;
    protected Vector3 m_bounds;
    protected Vector3 m_pivotOffset;
    protected Vector3 m_colliderOriginCenter;

    /// <summary>
    /// m_timeSinceLastIcicle and m_currentIcicle pace ReleaseIcicle; ReleaseProjectile resets both
    /// before each roll.
    /// </summary>
    protected float m_timeSinceLastIcicle = 0.0F;
    protected int m_currentIcicle = 0;

    protected float m_icicleSpawnTime = 0.25F;
    /// <summary>
    /// Extra spawn slots added on top of m_iciclesDensity. Subclasses set it from upgrade data, and
    /// the spawn array is always sized density plus base.
    /// </summary>
    protected int m_baseIciclesDensity = 0;
    protected int m_iciclesDensity = 10;
    protected float m_iciclesOffset = 0.5F;
    protected string[] m_icicleIds;
    protected GameEntity[] m_icicles;
    protected Vector3 m_icicleSpawnPath;
    protected int m_totalIciclesCount;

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
	
	// Use this for initialization
	void Start () 
	{
        m_renderer = GetComponentInChildren<MeshRenderer>();
	}

    public override void Initialize()
    {
        // Bounds are recalculated first so the extents read next match the current mesh. Extents
        // are half sizes, so 2 * m_bounds.z is the mesh's full depth. It is used here to shift the
        // pivot back by that depth, and later to scale the mesh along the path.
        transform.GetComponentInChildren<MeshFilter>().mesh.RecalculateBounds();
        m_bounds = transform.GetComponentInChildren<MeshRenderer>().bounds.extents;
        if (GameManager.DEBUG_ENABLED) Debug.Log(m_bounds.ToString());
        m_pivotOffset = new Vector3(0.0F, 0.0F, -m_bounds.z * 2.0F);
        if (collider != null)
        {
            // Stored as the rest center; each roll starts from this center with z mirrored. The
            // cast takes the collider to be a BoxCollider.
            m_colliderOriginCenter = (collider as BoxCollider).center;
        }
        base.Initialize();

        SetState(PROJECTILE_STATE.IDLE);
    }

	// Update is called once per frame
	void Update () 
	{
        // The timer advances even when not alive. SetState zeroes it on every state change, so in
        // ROLLING it measures roll time and in LINGER it measures linger time.
        m_timer += Time.deltaTime;
        if (m_is_alive)
        {
            switch (m_state)
            {
                case PROJECTILE_STATE.ROLLING:
                    // The switch to LINGER happens on the update after the value reaches 1, so the
                    // fully rolled pose has already been applied.
                    if (m_rollingCurrentValue >= 1.0F) { SetState(PROJECTILE_STATE.LINGER); }
                    else
                    {
                        // Example: m_rollingDuration 5 and m_timer 2.5 give 0.5. The texture
                        // offset becomes (0, -0.497), the child sits halfway between m_pivotOffset
                        // and the origin, and the collider center's z is halfway between its
                        // mirror and its rest value, which is 0.
                        m_rollingCurrentValue = Mathf.Clamp01(m_timer / m_rollingDuration);
                        m_renderer.material.mainTextureOffset = Vector2.Lerp(new Vector2(0, UV_START_POINT), new Vector2(0.0F, 0.0F), m_rollingCurrentValue);
                        transform.GetChild(0).transform.localPosition = Vector3.Lerp(m_pivotOffset, new Vector3(0.0F, 0.0F, 0.0F), m_rollingCurrentValue);
                        if (collider != null)
                        {
                            (collider as BoxCollider).center = Vector3.Lerp(new Vector3(m_colliderOriginCenter.x, m_colliderOriginCenter.y, -m_colliderOriginCenter.z), m_colliderOriginCenter, m_rollingCurrentValue);
                        }
                    }
                    ReleaseIcicle();
                    break;
                case PROJECTILE_STATE.IDLE: break;
                case PROJECTILE_STATE.LINGER:
                    ReleaseIcicle();
                    // Pieces keep spawning while lingering if the roll ended before all of them
                    // were placed.
                    if (m_timer >= m_lingerDuration) { SetInactive(); }
                    break;
            }
        }
	}

    // STATES
    protected void SetState(PROJECTILE_STATE state)
    {
        // Every state change restarts m_timer. Entering ROLLING also allocates a fresh icicle
        // array, so only pieces spawned after this point are tracked for SetInactive.
        m_timer = 0.0F;
        m_state = state;

        switch (m_state)
        {
            case PROJECTILE_STATE.ROLLING:
                m_rollingCurrentValue = 0.0F;
                m_icicles = new GameEntity[m_iciclesDensity + m_baseIciclesDensity];
                break;
            case PROJECTILE_STATE.IDLE: break;
            case PROJECTILE_STATE.LINGER: break;
        }
    }

    // Progres the projectile throughout the Mock Battle Field (WATER, FIRE, EARTH)
    public virtual bool ReleaseProjectile(Vector3 inputStart, Vector3 inputEnd)
    {
        // Get normalized vector of origin to destination
        Vector3 normalized = (inputEnd - inputStart).normalized;

        bool foundStart = false;
        bool foundEnd = false;

        // Clear XZ position
        m_releaseStartPoint = Vector3.zero;
        m_releaseEndPoint = Vector3.zero;

        // Each || chain stops at the first index pair that yields a point, so the order decides
        // which side wins. The start is searched backwards along the direction and the end
        // forwards. Both searches begin at inputEnd; inputStart only fixes the direction.
        foundStart = CheckIntersection(-normalized.x, -normalized.z, inputEnd, 0, 2, ref m_releaseStartPoint) ||
                     CheckIntersection(-normalized.x, -normalized.z, inputEnd, 1, 3, ref m_releaseStartPoint) ||
                     CheckIntersection(-normalized.x, -normalized.z, inputEnd, 2, 3, ref m_releaseStartPoint);

        foundEnd = CheckIntersection(normalized.x, normalized.z, inputEnd, 1, 3, ref m_releaseEndPoint) ||
                    CheckIntersection(normalized.x, normalized.z, inputEnd, 0, 2, ref m_releaseEndPoint) ||
                    CheckIntersection(normalized.x, normalized.z, inputEnd, 2, 3, ref m_releaseEndPoint) ||
                    CheckIntersection(normalized.x, normalized.z, inputEnd, 0, 1, ref m_releaseEndPoint);

        // If either point is missing, the projectile deactivates and the caller gets false.
        if (!foundEnd || !foundStart)
        {
            if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("Couldn't find points on area bounds P1:{0}, P2:{1}", m_releaseStartPoint.ToString(), m_releaseEndPoint.ToString()));
            SetInactive();
            return false;
        }

        // Sets the texture offset to (0, -1) before the first rolling update replaces it with the
        // lerped value.
        GetComponentInChildren<MeshRenderer>().material.mainTextureOffset = Vector2.Lerp(new Vector2(0, -1.0F), new Vector2(0.0F, 0.0F), 0.0F);
        transform.position = m_releaseStartPoint;
        Vector3 path = m_releaseEndPoint - m_releaseStartPoint;
        transform.rotation = Quaternion.LookRotation(path);
        // The Z scale stretches the mesh's full depth to the path length: a path of 20 with
        // m_bounds.z 2 gives 5. X widens by half the squared x component, so x 0.6 gives 1.18, and
        // a path straight along z stays at 1.
        transform.localScale = new Vector3(1.0F + Mathf.Abs(normalized.x) * Mathf.Abs(normalized.x) * 0.5F, 1.0F, path.magnitude / (m_bounds.z * 2.0F));

        if (GameManager.DEBUG_ENABLED) Debug.Log("Normalized X: " + normalized.x.ToString() + " ,Z: " + normalized.z.ToString());

        SoundManager.PlaySound(audio, SOUND_ID_PROJECTILE_RELEASE, false, false);

        // The count scales with path length over mesh depth: path 20, density 10 and m_bounds.z 2
        // give round(20 * 2.5) = 50, plus base. Each spawn step is the path divided by that count,
        // and the roll time is split evenly, so 5 seconds over 50 pieces is 0.1 s each.
        m_totalIciclesCount = Mathf.RoundToInt(path.magnitude * (m_iciclesDensity / (m_bounds.z * 2.0F))) + m_baseIciclesDensity;
        m_icicleSpawnPath = (m_releaseEndPoint - m_releaseStartPoint) / m_totalIciclesCount;
        m_icicleSpawnTime = m_rollingDuration / m_totalIciclesCount;
        m_currentIcicle = 0;
        // Starting at the full interval lets the first piece spawn on the first update.
        m_timeSinceLastIcicle = m_icicleSpawnTime;

        SetState(PROJECTILE_STATE.ROLLING);

        return true;
    }

    private void ReleaseIcicle()
    {
        m_timeSinceLastIcicle += Time.deltaTime;
        // Spawning stops at the smaller of the computed count and the array length, which is
        // density plus base.
        if (m_currentIcicle < m_totalIciclesCount && m_currentIcicle < m_icicles.Length && m_timeSinceLastIcicle >= m_icicleSpawnTime)
        {
            m_icicles[m_currentIcicle] = ResourcePool.GetResource(m_icicleIds[Random.Range(0, m_icicleIds.Length)]);
            // Positions step out from transform.position, which ReleaseProjectile set to the start
            // point. Each piece gets up to m_iciclesOffset of random x and z jitter and a random
            // yaw.
            Vector3 iciclePos = transform.position + (m_icicleSpawnPath * m_currentIcicle);
            iciclePos.x += Random.Range(-m_iciclesOffset, m_iciclesOffset);
            iciclePos.z += Random.Range(-m_iciclesOffset, m_iciclesOffset);
            m_icicles[m_currentIcicle].transform.position = iciclePos;
            m_icicles[m_currentIcicle].transform.rotation = Quaternion.Euler(0.0F, Random.Range(0.0F, 360.0F), 0.0F);
            m_icicles[m_currentIcicle].m_animation["up"].speed = 3.0F;
            m_icicles[m_currentIcicle].m_animation.Play("up");
            ++m_currentIcicle;
            m_timeSinceLastIcicle = 0.0F;
        }
    }

    public override void SetActive()
    {
        base.SetActive();

        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    public override void SetInactive()
    {
        // Restores the scale and rotation that ReleaseProjectile changed, returns every tracked
        // piece and turns the collider off; SetActive turns it back on.
        base.SetInactive();

        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;
        if (m_icicles != null)
        {
            foreach (GameEntity icicle in m_icicles)
            {
                if (icicle != null) icicle.SetInactive();
            }
        }

        if (collider != null)
        {
            collider.enabled = false;
        }
    }

    void OnDayEnd(BattleManager level)
    {
        SetInactive();
    }

	void OnBattleOver(BattleManager level)
	{
		SetInactive();
	}

    // Update values from xml
    public virtual void FromProperties(GroundProjectileProperties props, Vector3 position) 
    {
        // props.speed is used as the roll duration in seconds, so a larger value rolls more
        // slowly.
        m_rollingDuration = props.speed;

        m_iciclesDensity = props.iciclesDensity;
        m_iciclesOffset = props.iciclesOffset;
        // Subclasses that change m_baseIciclesDensity after this call reallocate the array
        // themselves.
        m_icicles = new GameEntity[m_iciclesDensity + m_baseIciclesDensity];
    }
}
