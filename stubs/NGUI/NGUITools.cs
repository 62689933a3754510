// Stand-in for NGUITools (NGUI 2.x): the helpers the game calls: SetActive (NGUI's activation of children), AddChild, PlaySound.
using UnityEngine;

public static class NGUITools
{
	static AudioListener m_listener;

	// Unity 4 NGUI: activate the object; if none of its children is active, activate them too (recursively)
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
		{
			if (t.GetChild(i).gameObject.activeSelf)
			{
				return;
			}
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Activate(t.GetChild(i));
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// instantiates the prefab under the parent with an identity local transform and the parent's layer, as NGUI does
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	// plays the clip once on the audio listener's AudioSource (adding the listener to the main camera if there is none)
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f)
		{
			return null;
		}
		if (m_listener == null)
		{
			m_listener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
			if (m_listener == null)
			{
				Camera cam = Camera.main;
				if (cam == null)
				{
					cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
				}
				if (cam != null)
				{
					m_listener = cam.gameObject.AddComponent<AudioListener>();
				}
			}
		}
		if (m_listener != null && m_listener.enabled && GetActive(m_listener.gameObject))
		{
			AudioSource source = m_listener.audio;
			if (source == null)
			{
				source = m_listener.gameObject.AddComponent<AudioSource>();
			}
			source.pitch = pitch;
			source.PlayOneShot(clip, volume);
			return source;
		}
		return null;
	}
}
