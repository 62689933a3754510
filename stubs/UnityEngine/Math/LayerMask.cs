// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers. The layer names are Unity's built-in
// ones plus this project's user layers (its TagManager settings): 8 "NGUI", 9 "Map".
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] m_layerNames = new string[32];
		private int m_Mask;

		static LayerMask()
		{
			m_layerNames[0] = "Default";
			m_layerNames[1] = "TransparentFX";
			m_layerNames[2] = "Ignore Raycast";
			m_layerNames[4] = "Water";
			m_layerNames[8] = "NGUI";
			m_layerNames[9] = "Map";
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// -1 for a name no layer has, like Unity
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < m_layerNames.Length; i++)
			{
				if (m_layerNames[i] != null && m_layerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
