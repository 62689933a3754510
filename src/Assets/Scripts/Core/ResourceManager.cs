/*
 * Caches assets loaded through Unity's Resources.Load in a static dictionary keyed by resource ID,
 * and GetResource loads an asset on its first miss. A null result for a missing path is cached
 * too, so later calls return null without retrying.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ResourceManager
{
    private static Dictionary<string, UnityEngine.Object> resources = 
        new Dictionary<string, UnityEngine.Object>();

    public static UnityEngine.Object GetResource(string resourceID)
    {
        UnityEngine.Object resource;
        if (!resources.TryGetValue(resourceID, out resource))
        {
            LoadeResource(resourceID);
        }
        return resources[resourceID];
    }

    public static void LoadeResource(string resourceID)
    {
        try{
              resources[resourceID] = Resources.Load(resourceID);
        }
        catch(Exception e)
        {
              if( GameManager.DEBUG_ENABLED ) Debug.Log(e);
        }
    }
}
