/*
 * Base class for map items. Awake caches the cameras tagged NguiCam and MapCam and the ScreenMap;
 * subclasses overriding Awake must call the base.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapObject : MonoBehaviour 
{
	protected Camera m_nguiCam;
	protected Camera m_cam;
	
	protected ScreenMap m_screen;
	
	private List<MapAnimation> m_animations;
	
	protected virtual void Awake()
	{
		m_nguiCam = GameObject.FindWithTag("NguiCam").camera;
		m_cam = GameObject.FindWithTag("MapCam").camera;
		m_screen = FindObjectOfType(typeof(ScreenMap)) as ScreenMap;
	}
}
