// Stand-in for the NGUI 2.x widgets (UIWidget, UISprite, UIFilledSprite, UILabel, UITexture, UIFont, UIAtlas):
// nothing is drawn; each keeps what it shows (sprite name, text, colour, alpha, fill) for the code and the host to read.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual Material material
	{
		get { return m_material; }
		set { m_material = value; }
	}

	public virtual Texture mainTexture
	{
		get { return m_material != null ? m_material.mainTexture : null; }
		set
		{
			if (m_material != null)
			{
				m_material.mainTexture = value;
			}
		}
	}

	protected Material m_material;

	// NGUI snaps the widget to whole pixels
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		t.localPosition = pos;
		Vector3 scale = t.localScale;
		t.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), 1f);
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	float m_fillAmount = 1f;

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}

	public override Material material
	{
		get { return atlas != null ? atlas.spriteMaterial : m_material; }
		set { m_material = value; }
	}

	// the sprite's pixel size when the atlas knows it, else the whole-pixel snap
	public override void MakePixelPerfect()
	{
		Vector2 size;
		if (atlas != null && atlas.GetSpriteSize(spriteName, out size))
		{
			Transform t = transform;
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
			t.localScale = new Vector3(size.x, size.y, 1f);
			return;
		}
		base.MakePixelPerfect();
	}
}

public class UIFilledSprite : UISprite
{
	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360
	}

	public FillDirection fillDirection = FillDirection.Radial360;
}

public class UILabel : UIWidget
{
	public UIFont font;
	public string text = "";
}

public class UITexture : UIWidget
{
	Texture m_texture;

	// the texture given here, else the material's; setting it also puts it on the material when there is one
	public override Texture mainTexture
	{
		get { return m_texture != null ? m_texture : base.mainTexture; }
		set
		{
			m_texture = value;
			base.mainTexture = value;
		}
	}

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null && tex.width > 0 && tex.height > 0)
		{
			Transform t = transform;
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
			t.localScale = new Vector3(tex.width, tex.height, 1f);
			return;
		}
		base.MakePixelPerfect();
	}
}

// a bitmap font prefab; the labels only keep a reference to it
public class UIFont : MonoBehaviour
{
}

// a sprite atlas prefab: the sprite names it holds (and, when given, their pixel sizes "w,h" in spriteSizes, same order)
public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<string> spriteNames = new List<string>();
	public List<Vector2> spriteSizes = new List<Vector2>();

	public List<string> GetListOfSprites()
	{
		return new List<string>(spriteNames);
	}

	public bool GetSpriteSize(string name, out Vector2 size)
	{
		int i = spriteNames.IndexOf(name);
		if (i >= 0 && i < spriteSizes.Count)
		{
			size = spriteSizes[i];
			return true;
		}
		size = Vector2.zero;
		return false;
	}
}
