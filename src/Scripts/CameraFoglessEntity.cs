/*
 * Sets up linear yellow-green fog for the scene at start, but turns fog off just before this
 * camera renders and back on afterward, so only other cameras draw it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFoglessEntity : MonoBehaviour
{
    private void Start()
    {
        RenderSettings.fogMode = FogMode.Linear;

        RenderSettings.fogStartDistance = 70f;
        RenderSettings.fogEndDistance = 120f;
        RenderSettings.fogColor = new Color(0.89f, 0.96f, 0.4f);
    }

    private void OnPreRender()
    {
		RenderSettings.fog = false;
    }

    private void OnPostRender()
    {
        RenderSettings.fog = true;
    }
}
