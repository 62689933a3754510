/*
 * Loads every segment from Player/Segmentation into a dictionary keyed by id. CheckPlayerSegment
 * rebuilds PlayerData's segment list, which Promotion.ContainsSegmentID reads, from the segments
 * the player passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class SegmentsManager : MonoBehaviour 
{
	private Dictionary<string, Segment> m_segments;

	public void Awake()
	{
		m_segments = new Dictionary<string, Segment>();
	}

	public void Init()
	{
		XDocument node = FileManager.m_instance.GetFile ("Player/Segmentation");
		System.Collections.Generic.IEnumerable<XElement> segments = XMLHelper.GetElements ("segments/segment", node);
		
		foreach (var segment in segments) 
		{	
			Segment newSegment = new Segment(segment);
			// A repeated segment id makes Dictionary.Add throw ArgumentException; Init needs Awake
			// to have created the dictionary first.
			m_segments.Add(newSegment.id, newSegment);
		}
	}

	public void CheckPlayerSegment()
	{
		PlayerData.m_playerSegment.Clear ();
		PlayerData.m_playerSegmentsCount = 0;

		foreach (var segment in m_segments)
		{
			if(segment.Value.CheckSegment())
			{
				PlayerData.m_playerSegment.Add(segment.Key);
				PlayerData.m_playerSegmentsCount++;
			}
		}
	}
}
