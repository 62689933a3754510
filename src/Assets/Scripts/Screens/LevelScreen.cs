/*
 * Bundles a parent transform, two sprites and an image button into one public-field holder, filled
 * in by its constructor.
 */
using UnityEngine;

public class ElementalButton{
	public Transform parent;
	public UISprite image;
	public UISprite frontground;
	public UIImageButton button;
	
	public ElementalButton(Transform parent, UISprite image, UISprite frontground, UIImageButton button){
		this.parent = parent;
		this.image = image;
		this.frontground = frontground;
		this.button = button;
	}
}
