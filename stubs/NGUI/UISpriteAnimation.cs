// Stand-in for NGUI 2.x UISpriteAnimation: steps its UISprite through the atlas sprites whose names start with namePrefix.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite m_sprite;
	float m_delta = 0f;
	int m_index = 0;
	bool m_active = true;
	string m_builtPrefix;
	List<string> m_spriteNames = new List<string>();

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		if (m_builtPrefix != namePrefix)
		{
			RebuildSpriteList();
		}
		if (m_active && m_spriteNames.Count > 1 && framesPerSecond > 0)
		{
			m_delta += Time.deltaTime;
			float rate = 1f / framesPerSecond;
			if (rate < m_delta)
			{
				m_delta = rate > 0f ? m_delta - rate : 0f;
				if (++m_index >= m_spriteNames.Count)
				{
					m_index = 0;
					m_active = loop;
				}
				if (m_active)
				{
					m_sprite.spriteName = m_spriteNames[m_index];
					m_sprite.MakePixelPerfect();
				}
			}
		}
	}

	void RebuildSpriteList()
	{
		if (m_sprite == null)
		{
			m_sprite = GetComponent<UISprite>();
		}
		m_builtPrefix = namePrefix;
		m_spriteNames.Clear();
		if (m_sprite != null && m_sprite.atlas != null)
		{
			foreach (string name in m_sprite.atlas.GetListOfSprites())
			{
				if (string.IsNullOrEmpty(namePrefix) || name.StartsWith(namePrefix))
				{
					m_spriteNames.Add(name);
				}
			}
			m_spriteNames.Sort();
		}
	}

	// plays again from the first frame
	public void Reset()
	{
		if (m_sprite == null || m_builtPrefix != namePrefix)
		{
			RebuildSpriteList();
		}
		m_active = true;
		m_index = 0;
		m_delta = 0f;
		if (m_sprite != null && m_spriteNames.Count > 0)
		{
			m_sprite.spriteName = m_spriteNames[m_index];
			m_sprite.MakePixelPerfect();
		}
	}
}
