// Stand-in for UnityEngine.GUI (Unity engine): immediate-mode drawing; nothing is drawn here.
namespace UnityEngine
{
	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}
}
