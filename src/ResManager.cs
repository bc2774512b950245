using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the game's images from the streaming-assets folder as textures and sprites, and keeps
/// each one with a count of the GetAsset calls that use it. Plain C# singleton, like GameManager.
/// </summary>
public class ResManager
{
    public enum AssetPath
    {
        StreamingAssets,
    }

    /// <summary>
    /// An image: its path (relative to the folder named by pathType), and once loaded, its texture
    /// and a sprite of the whole texture. Set in the inspector for a page's preload list.
    /// </summary>
    [Serializable]
    public class Asset
    {
        public string path;
        public AssetPath pathType = AssetPath.StreamingAssets;

        [NonSerialized]
        public Texture2D texture;
        [NonSerialized]
        public Sprite sprite;
        internal int useCount;
    }

    private static ResManager m_Instance;
    public static ResManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ResManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// URL of the streaming-assets folder, ending with "/", for new WWW(streamingAssetPath + path).
    /// </summary>
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }

    private Dictionary<string, Asset> m_assets = new Dictionary<string, Asset>();

    /// <summary>
    /// Returns the loaded asset, loading it now if it is not held yet, and counts one more use.
    /// </summary>
    public Asset GetAsset(string path, AssetPath pathType = AssetPath.StreamingAssets)
    {
        string key = Key(path, pathType);
        Asset asset;
        if (!m_assets.TryGetValue(key, out asset))
        {
            asset = new Asset();
            asset.path = path;
            asset.pathType = pathType;
            Load(asset);
            m_assets[key] = asset;
        }
        asset.useCount++;
        return asset;
    }

    /// <summary>
    /// Counts one use less; the asset is released when no use is left.
    /// </summary>
    public void DisposeAsset(string path, AssetPath pathType = AssetPath.StreamingAssets)
    {
        string key = Key(path, pathType);
        Asset asset;
        if (m_assets.TryGetValue(key, out asset))
        {
            asset.useCount--;
            if (asset.useCount <= 0)
            {
                m_assets.Remove(key);
                Release(asset);
            }
        }
    }

    /// <summary>
    /// Releases every asset held, whatever its use count. force is not used.
    /// </summary>
    public void DisposeAll(bool force = false)
    {
        foreach (Asset asset in m_assets.Values)
        {
            Release(asset);
        }
        m_assets.Clear();
    }

    /// <summary>
    /// Loads each asset of the group into the entries given (one use each), reporting the share
    /// done after each one, then hands the group back.
    /// </summary>
    public void LoadGroup(Asset[] assets, Action<Asset[]> onComplete, Action<float> onProgress)
    {
        for (int i = 0; i < assets.Length; i++)
        {
            Asset loaded = GetAsset(assets[i].path, assets[i].pathType);
            assets[i].texture = loaded.texture;
            assets[i].sprite = loaded.sprite;
            if (onProgress != null)
            {
                onProgress((i + 1) / (float)assets.Length);
            }
        }
        if (onComplete != null)
        {
            onComplete(assets);
        }
    }

    private static string Key(string path, AssetPath pathType)
    {
        return pathType + ":" + path;
    }

    /// <summary>
    /// A local file is read at once, so the load has finished as soon as the WWW is made. A missing
    /// or unreadable image gives a blank texture.
    /// </summary>
    private void Load(Asset asset)
    {
        WWW www = new WWW(streamingAssetPath + asset.path);
        Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : new Texture2D(2, 2);
        www.Dispose();
        texture.name = asset.path;
        texture.wrapMode = TextureWrapMode.Clamp;
        asset.texture = texture;
        // Pivot at the centre and 100 pixels per unit, as the popups make their sprites.
        asset.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100);
    }

    private void Release(Asset asset)
    {
        UnityEngine.Object.Destroy(asset.sprite);
        UnityEngine.Object.Destroy(asset.texture);
        asset.sprite = null;
        asset.texture = null;
    }
}
