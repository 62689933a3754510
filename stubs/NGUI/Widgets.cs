// Stand-in for the NGUI 2.x widgets (UIWidget, UISprite, UIFilledSprite, UILabel, UITexture, UIFont):
// nothing is drawn; each keeps what it shows (sprite name, text, colour, alpha, fill) for the code and the host to read.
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
	public string spriteName;

	float m_fillAmount = 1f;

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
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
