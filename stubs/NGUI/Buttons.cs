// Stand-in for the NGUI 2.x button scripts (UIButton, UIImageButton, UIButtonMessage, UIButtonSound): they react to
// the OnHover/OnPress/OnClick events UICamera sends to the object, as NGUI's do.
using UnityEngine;

// NGUI's colour-tinting button; there is no colour to show, so it only marks the object as a button
public class UIButton : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (col != null && col.enabled != value)
			{
				col.enabled = value;
				UpdateImage();
			}
		}
	}

	void Awake()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}
	}

	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target != null)
		{
			if (isEnabled)
			{
				// UICamera.IsHighlighted in these stubs always returns false, so an enabled button
				// is set to normalSprite here even while the pointer is over it; NGUI's UICamera
				// reports whether the object is highlighted, and there the button would get
				// hoverSprite.
				SetSprite(UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite);
			}
			else
			{
				SetSprite(disabledSprite);
			}
		}
	}

	// an empty name (not given in the prefab) leaves the sprite as it is
	void SetSprite(string spriteName)
	{
		if (target != null && !string.IsNullOrEmpty(spriteName))
		{
			target.spriteName = spriteName;
			target.MakePixelPerfect();
		}
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null)
		{
			SetSprite(isOver ? hoverSprite : normalSprite);
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			SetSprite(pressedSprite);
		}
		else
		{
			UpdateImage();
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
		{
			Send();
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			Send();
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Send();
		}
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
		{
			Send();
		}
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButtonSound : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease
	}

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
		{
			NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}
}
