/*
 * Builds the battle map. Awake gathers the map objects under the details parent and instantiates
 * one battle prefab per locator child, in child order, initialising each with that locator's
 * MapBattleData. Show resets the camera, rebuilds the path, refreshes every battle, and centres
 * the camera on the current battle. The path runs through the battle locators up to one past the
 * current battle, as a Catmull-Rom curve drawn with a Vectrosity line. The frame rate is 60 while
 * the map is shown and 30 while it is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class MapManager : MonoBehaviour 
{
	/// <summary>
	/// Offset added to every locator position when building path points.
	/// </summary>
	private const float POINT_OFFSET_Y = -11.79f;
	private const float POINT_OFFSET_X = 3.81f;
	public Transform m_battlesParent;
	public Transform m_battlesLocators;
	public Transform m_detailsParent;
	public GameObject m_battleObjectPrefab;
	public Material m_pathMaterial;
	
	private MapCameraController m_camera;
	private Camera m_nguiCam;
	private float m_cameraSize;
	private Vector3 m_cameraPos;
	
	private List<MapObject> m_objects;
	private List<MapObject> m_battles;
	
	private ScreenMap m_screen;
	
	private MapObjectSpline m_spline;
	
	private UILabel m_comingSoonLabel;
	
	public void Awake()
	{
		m_camera = UnityEx.FindChild(transform, "Camera", true).GetComponent<MapCameraController>();
		m_cameraSize = m_camera.camera.orthographicSize;
		m_cameraPos = m_camera.transform.position;
	
		m_nguiCam = GameObject.FindGameObjectWithTag("NguiCam").camera;
		m_comingSoonLabel = UnityEx.FindChild(transform, "MapMoreBattlesLabel", true).GetComponent<UILabel>();
		m_screen = FindObjectOfType(typeof(ScreenMap)) as ScreenMap;

		List<GameObject> details = UnityEx.FindChilds(m_detailsParent);		
		m_objects = new List<MapObject>();
		foreach( GameObject go in details )
		{
			MapObject mapObject = go.GetComponent<MapObject>();
			if( mapObject != null )
				m_objects.Add( mapObject );
		}
		
		m_battles = new List<MapObject>();
		for( int i = 0; i < m_battlesLocators.childCount; i++ )
		{
			GameObject battleObject = Instantiate(m_battleObjectPrefab) as GameObject;
			MapObjectBattle mapObjectBattle = battleObject.GetComponent<MapObjectBattle>();
			m_battles.Add( mapObjectBattle );
			m_objects.Add( mapObjectBattle );
			
			battleObject.transform.parent = m_battlesParent;
			battleObject.transform.position = m_battlesLocators.GetChild(i).position;
			
			// The battle at index i takes its data from locator child i, so m_battles follows the
			// locator order.
			mapObjectBattle.Init( m_battlesLocators.GetChild(i).GetComponent<MapBattleData>() );
		}

		m_screen.AttachButtons();
	}
	
	public void Start()
	{
		Show();
	}
	
	public void Show()
	{
		gameObject.SetActive (true);
		m_camera.Reset();
		
		
		// This runs before the fix-up below, so a current battle of 0 still gives too few points
		// for a path.
		CreatePath();
		foreach(MapObjectBattle b in m_battles)
		{
			b.RefreshData();
		}

		// Battle numbers start at 1, so 0 is treated as the first battle; the number must not
		// exceed the battle count, or the index below is out of range.
		if(PlayerData.m_currentBattle == 0)
			PlayerData.m_currentBattle = 1;

		m_camera.CenterOnPos(m_battles[PlayerData.m_currentBattle-1].transform.localPosition);
		
		// The label is shown once the current battle reaches 100.
		m_comingSoonLabel.gameObject.SetActive(PlayerData.m_currentBattle >= 100 ? true : false);
			
		Application.targetFrameRate = 60;
	}

	public void Hide()
	{
		gameObject.SetActive(false);		
		Application.targetFrameRate = 30;
	}

	public void OnEnable()
	{
		
	}
	
	public void OnDisable()
	{
	}

	public void Update()
	{

	}

	private void CreatePath()
	{
		List<Vector3> pointsVectors = new List<Vector3>();
		// The loop runs one past the current battle, so the path reaches the next battle, but it
		// never goes past the last locator.
		for( int i = 0; i < PlayerData.m_currentBattle + 1; i++ )
		{
			if( i < m_battlesLocators.childCount )
			{
				Transform battle = m_battlesLocators.GetChild(i);
				Vector3 pos = battle.position;
				// The first and last locators are added twice, because CatmullRom uses the first
				// and last points only as control points. For example, with current battle 1 the
				// points are L0, L0, L1.
				if(i == 0 || i == m_battlesLocators.childCount - 1)
						pointsVectors.Add( new Vector3(pos.x + POINT_OFFSET_X, pos.y +POINT_OFFSET_Y, pos.z));
				pointsVectors.Add( new Vector3(pos.x + POINT_OFFSET_X, pos.y + POINT_OFFSET_Y, pos.z) );
			}
		}

		if( pointsVectors.Count > 2 )
		{									 
			Vector3 [] spline = null;
			// Short lists are padded by repeating the last point up to the four that CatmullRom
			// needs; L0, L0, L1 becomes L0, L0, L1, L1, giving one sampled segment from L0 to L1.
			while(pointsVectors.Count < 4)
				pointsVectors.Add(pointsVectors[pointsVectors.Count-1]);
			CatmullRom(pointsVectors.ToArray(), out spline, 3);
			
			VectorLine line = new VectorLine("Spline", spline, m_pathMaterial, 5f, LineType.Continuous);
			line.MakeSpline(spline);
			VectorLine.SetCamera3D(m_camera.camera);
			line.continuousTexture = false;
			line.SetTextureScale(2f);
			line.Draw3D();
			
			// The z value is set once before reparenting and again after, so the final world z is
			// 0.1.
			line.vectorObject.transform.position = new Vector3( line.vectorObject.transform.position.x, line.vectorObject.transform.position.y, 0.8f );
			line.vectorObject.layer = LayerMask.NameToLayer("Map");
			line.vectorObject.transform.parent = m_detailsParent;
			line.vectorObject.transform.position = new Vector3( line.vectorObject.transform.position.x, line.vectorObject.transform.position.y, 0.1f );
			
			MapObjectSpline mapSpline = line.vectorObject.AddComponent<MapObjectSpline>();
			mapSpline.ZPos = 1f;
			// The old spline is removed only when a new one was built, so no path is ever left
			// without a replacement.
			if( m_spline != null )
			{
				m_objects.Remove(m_spline);
				DestroyImmediate(m_spline.gameObject);
				m_spline = null;
			}
			
			m_spline = mapSpline;
			m_objects.Add( mapSpline );
		}
	}
	
	/// <summary>
	/// Samples a Catmull-Rom curve. Fewer than four points gives null and false. For n points,
	/// segments 1 to n-3 are each sampled at t = 0, 1/samples, and so on, and then point n-2 is
	/// appended, for (n-3)*samples+1 points running from point 1 to point n-2.
	/// </summary>
	public static bool CatmullRom(Vector3[] inCoordinates,
                              out Vector3[] outCoordinates,
                              int samples)
	{
		if (inCoordinates.Length < 4)
		{
			outCoordinates = null;
			return false;
		}
		 
		List<Vector3> result = new List<Vector3>();
		 
		// note: making into variables to improve readability
		for (int i = 1, offset = 0; i < (inCoordinates.Length - 2); i++, offset = 0)
		{
			for (int j = 0; j < samples; j++, offset++)
			{
				Vector3 p0 = inCoordinates[i - 1];
				Vector3 p1 = inCoordinates[i + 0];
				Vector3 p2 = inCoordinates[i + 1];
				Vector3 p3 = inCoordinates[i + 2];
				result.Add(PointOnCurve(p0, p1, p2, p3, 1f / samples * offset)); // On first loop, get start point
			}
		}
		
		result.Add(inCoordinates[inCoordinates.Length - 2]); // add last point as end point
		
		outCoordinates = result.ToArray();
		return true;
	}
	 
	public static Vector3 PointOnCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		Vector3 p = new Vector3();
		 
		// These are the uniform Catmull-Rom weights. At t = 0 they are (0, 1, 0, 0), which gives
		// p1, and at t = 1 they are (0, 0, 1, 0), which gives p2, so adjacent segments join.
		float p0f = ((-t + 2) * t - 1) * t * 0.5f;
		float p1f = (((3 * t - 5) * t) * t + 2) * 0.5f;
		float p2f = ((-3 * t + 4) * t + 1) * t * 0.5f;
		float p3f = ((t - 1) * t) * t * 0.5f;
		 
		p.x = p0.x * p0f + p1.x * p1f + p2.x * p2f + p3.x * p3f;
		p.y = p0.y * p0f + p1.y * p1f + p2.y * p2f + p3.y * p3f;
		p.z = p0.z * p0f + p1.z * p1f + p2.z * p2f + p3.z * p3f;
		 
		return p;
	}
}
