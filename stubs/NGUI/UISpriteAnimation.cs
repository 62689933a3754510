// Stand-in for NGUI 2.x UISpriteAnimation: steps its UISprite through the atlas sprites whose names start with namePrefix.
// The art is absent (no atlas holds sprites), so there are no frames to step through: the sprite keeps the name it has.
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	// plays again from the first frame: there is none to show
	public void Reset()
	{
	}
}
