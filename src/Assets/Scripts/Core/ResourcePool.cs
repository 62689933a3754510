using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one list of GameEntity instances per resource id. Entities that are not alive are reused
/// before any new instance is created.
/// </summary>
public static class ResourcePool
{
    /// <summary>
    /// Encontra o recurso. Caso nao tenha este recurso dentro do pool, ele criara este recurso chamando o
    /// resourceManager e alocara na memoria
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static GameEntity GetResource(string id)
    {
        List<GameEntity> entities;
        // The list is created on the first request for an id, so a newly instantiated entity
        // always has a list to join.
        if (!m_entities.TryGetValue(id, out entities))
        {
            entities = new List<GameEntity>();
            m_entities[id] = entities;
        }

        // Look for inactive entities of same name and return
        foreach (GameEntity entity in m_entities[id])
        {
            // The first entity in list order that is not alive is the one reactivated.
            if (!entity.m_is_alive)
            {
                entity.SetActive();
                return entity;
            }
        } //foreach

        // If there is no inactive entities, then that means we must create a new one
        try
        {
            // A null resource makes Instantiate throw ArgumentException. It is caught below, and
            // the method then returns null.
            GameObject instance = (GameObject)GameObject.Instantiate(ResourceManager.GetResource(id));
            GameEntity entity = instance.GetComponent<GameEntity>();
            // ResolveReferences runs only when an instance is created. Reused entities go straight
            // to SetActive.
            entity.ResolveReferences();
            entity.SetActive();

            entities.Add(entity);

            return entity;
        }
        catch (System.ArgumentException e)
        {
            if (GameManager.DEBUG_ENABLED)
                Debug.Log(e);
        }

        // Oops, error?
        return null;
    } //GetResource()

    /// <summary>
    /// Clear pool dictionary prepare to returns to the initial game state
    /// </summary>
    public static void ClearPool()
    {
        // Only the lists are dropped. Pooled GameObjects stay in the scene and are not destroyed
        // here.
        m_entities.Clear();
    } //ClearPool()

    public static void AttachToPoolParent(GameEntity entity)
    {
        if (m_resourceParent == null)
        {
            // "PooledObjects" is looked up once and its transform cached. GameObject.Find returns
            // null when the object is absent, so it must exist the first time this runs.
            m_resourceParent = GameObject.Find("PooledObjects").transform;
        }

        entity.transform.parent = m_resourceParent;
    } //AttachToPoolParent()

    public static void ClearInactive()
    {

        // m_resourceParent is set only by AttachToPoolParent, so one entity must have been
        // attached before this is called.
        Transform[] children = m_resourceParent.GetComponentsInChildren<Transform>(true);

        foreach (KeyValuePair<string, List<GameEntity>> pair in m_entities)
        {
            if (pair.Value.Count > 1)
            {
                List<GameEntity> notDestroyable = new List<GameEntity>();
                // Index 0 is always kept. Later entries are destroyed unless m_dontDelete is set,
                // and the flagged ones are appended after index 0, e.g. [a, b, c] with only c
                // flagged becomes [a, c].
                for (int i = 1; i < pair.Value.Count; i++)
                {
                    if (!pair.Value[i].m_dontDelete)
                    {
                        UnityEngine.Object.Destroy(pair.Value[i].gameObject);
                    }
                    else {
                        notDestroyable.Add(pair.Value[i]);
                    }
                }

                pair.Value.RemoveRange(1, pair.Value.Count - 1);
                pair.Value.AddRange(notDestroyable);
            }

        }

        // Releases assets that nothing references any more once the pooled extras are gone.
        Resources.UnloadUnusedAssets();
    }

    public static void RemoveFromPool(GameEntity entity)
    {
    }

    public static void AddToPool(string name)
    {
        // Preloads only ids that are not pooled yet. The entity starts inactive under the pool
        // parent, so the first GetResource call reuses it instead of instantiating.
        if ( !m_entities.ContainsKey(name) )
        {
            GameObject instance = (GameObject)GameObject.Instantiate(ResourceManager.GetResource(name));
            GameEntity entity = instance.GetComponent<GameEntity>();
            entity.ResolveReferences();
            entity.SetInactive();
            AttachToPoolParent(entity);

            List<GameEntity> list = new List<GameEntity>();
            list.Add(entity);

            m_entities.Add(name, list);
        }
    }


    private static Dictionary<string, List<GameEntity>> m_entities = new Dictionary<string, List<GameEntity>>();

    private static Transform m_resourceParent;
}
