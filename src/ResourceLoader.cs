/*
 * Loads assets asynchronously by path through URResources with ResourceType.IP_SPECIFIC, caching
 * results and merging concurrent requests for the same path. Load and LoadSprite answer at once
 * from the cache; otherwise they add the callback to the pending entry for that path or start a
 * new request. Update polls the pending requests every frame. When one finishes, it stores the
 * asset, runs that entry's callbacks in the order they were registered and drops the entry.
 * Objects and sprites have separate caches and pending lists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;

public class ResourceLoader : Singleton<ResourceLoader>
{
    Dictionary<string, Object> loadedResources = new Dictionary<string, Object>();
    List<LoadObject> loadingObjects = new List<LoadObject>();

    Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();
    List<SpriteObject> loadingSprites = new List<SpriteObject>();

    /// <summary>
    /// Although this is a struct, copies of it share the same callbacks list, so adding a callback
    /// through a copy read from the list still reaches the stored entry.
    /// </summary>
    struct LoadObject
    {
        public string identifier;
        public List<Action<Object>> callbacks;
        public ResourceRequest resourceRequest;
    }

    struct SpriteObject
    {
        public string identifier;
        public List<Action<Sprite>> callbacks;
        public ResourceRequest resourceRequest;
    }

    /// <summary>
    /// Pending requests are dropped together with their callbacks, which then never run, and every
    /// cached entry is forgotten.
    /// </summary>
    public void ClearCache()
    {
        loadingObjects.Clear();
        loadedResources.Clear();

        loadingSprites.Clear();
        loadedSprites.Clear();
    }

    /// <summary>
    /// Unloads without forcing a collection, then loads the new path through Load.
    /// </summary>
    public void UnloadAndLoad(string prefabToUnload, string prefabToLoad, Action<Object> loadedCallback)
    {
        Unload(prefabToUnload, false);
        Load(prefabToLoad, loadedCallback);
    }

    public void LoadSprite(string resourceLoadPath, Action<Sprite> loadedCallback)
    {
        if (loadedSprites.ContainsKey(resourceLoadPath))
        {
            // A cached sprite, including a cached null, is passed back synchronously inside this
            // call.
            loadedCallback.Invoke(loadedSprites[resourceLoadPath]);
            return;
        }

        for (int i = 0; i < loadingSprites.Count; i++)
        {
            SpriteObject loadObject = loadingSprites[i];

            if (loadObject.identifier.Equals(resourceLoadPath))
            {
                loadObject.callbacks.Add(loadedCallback);
                return;
            }
        }

        ResourceRequest request = URResources.LoadAsync<Sprite>(ResourceType.IP_SPECIFIC, resourceLoadPath);

        SpriteObject newLoadObject = new SpriteObject
        {
            identifier = resourceLoadPath,
            resourceRequest = request,
            callbacks = new List<Action<Sprite>>()
        };

        newLoadObject.callbacks.Add(loadedCallback);
        loadingSprites.Add(newLoadObject);
    }

    public void Load(string resourceLoadPath, Action<Object> loadedCallback)
    {
        if (loadedResources.ContainsKey(resourceLoadPath))
        {
            loadedCallback.Invoke(loadedResources[resourceLoadPath]);
            return;
        }

        for (int i = 0; i < loadingObjects.Count; i++)
        {
            LoadObject loadObject = loadingObjects[i];

            if (loadObject.identifier.Equals(resourceLoadPath))
            {
                LoadObject continuedLoadObject = loadingObjects[i];
                continuedLoadObject.callbacks.Add(loadedCallback);
                return;
            }
        }

        ResourceRequest request = URResources.LoadAsync(ResourceType.IP_SPECIFIC, resourceLoadPath);
        
        LoadObject newLoadObject = new LoadObject
        {
            identifier = resourceLoadPath,
            resourceRequest = request,
            callbacks = new List<Action<Object>>()
        };

        newLoadObject.callbacks.Add(loadedCallback);
        loadingObjects.Add(newLoadObject);
    }

    /// <summary>
    /// Only the cache entries are removed; a pending request for the path keeps running and will
    /// add it back. Passing true also unloads unreferenced assets and forces a garbage collection,
    /// which is costly.
    /// </summary>
    public void Unload(string prefabToUnload, bool performGCCollect = false)
    {
        if (loadedResources.ContainsKey(prefabToUnload))
        {
            loadedResources.Remove(prefabToUnload);
        }

        if (loadedSprites.ContainsKey(prefabToUnload))
        {
            loadedSprites.Remove(prefabToUnload);
        }
        
        if (performGCCollect)
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }

    void Update()
    {
        for (int i = 0; i < loadingObjects.Count; i++)
        {
            LoadObject loadObject = loadingObjects[i];

            // Entries without a request are skipped and stay in the list.
            if (loadObject.resourceRequest == null)
            {
                continue;
            }

            if (loadObject.resourceRequest.isDone)
            {
                Object resourceLoaded = loadObject.resourceRequest.asset;

                // The cache is written before the callbacks run, so a callback that loads the same
                // path is answered from the cache at once.
                if (loadedResources.ContainsKey(loadObject.identifier))
                {
                    loadedResources[loadObject.identifier] = resourceLoaded;
                }
                else
                {
                    loadedResources.Add(loadObject.identifier, resourceLoaded);
                }

                for (int j = 0; j < loadObject.callbacks.Count; j++)
                {
                    loadObject.callbacks[j].Invoke(resourceLoaded);
                }

                // Decrementing i keeps the loop on the element that shifts into this slot.
                loadingObjects.RemoveAt(i--);
            }
        }

        for (int i = 0; i < loadingSprites.Count; i++)
        {
            SpriteObject loadObject = loadingSprites[i];

            if (loadObject.resourceRequest == null)
            {
                continue;
            }

            if (loadObject.resourceRequest.isDone)
            {
                // An asset that is not a Sprite, or a failed load, is cached and passed on as
                // null.
                Sprite resourceLoaded = loadObject.resourceRequest.asset as Sprite;

                if (loadedSprites.ContainsKey(loadObject.identifier))
                {
                    loadedSprites[loadObject.identifier] = resourceLoaded;
                }
                else
                {
                    loadedSprites.Add(loadObject.identifier, resourceLoaded);
                }

                for (int j = 0; j < loadObject.callbacks.Count; j++)
                {
                    loadObject.callbacks[j].Invoke(resourceLoaded);
                }

                loadingSprites.RemoveAt(i--);
            }

        }
    }
}
