/*
 * A map object holding a Z value, which MapManager sets to 1.
 */
using UnityEngine;

public class MapObjectSpline : MapObject 
{
	public float ZPos
	{
		set { m_zPos = value; }
		get { return m_zPos; }
	}
	
	float m_zPos = -0.1f;

}
