using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs, sprites and audio clips from Resources.
/// </summary>
public class ResourceLoader : HNSingleton<ResourceLoader>
{
    /// <summary>
    /// Downloaded avatars by URL (UIToolsTip.GetImage).
    /// </summary>
    public Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// Instantiates the prefab at path under parent, named as the prefab.
    /// </summary>
    public GameObject Load(string path, Transform parent)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        GameObject go = Object.Instantiate(prefab, parent);
        go.name = prefab.name;
        return go;
    }

    public Sprite LoadSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public AudioClip LoadAudioClip(string path)
    {
        return Resources.Load<AudioClip>(path);
    }
}
