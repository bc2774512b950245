/*
 * Base for page components that load preLoadTextures as one group through ResManager and then hand
 * off to the overridable PreLoadComplete. Destroying the page disposes ResManager's resources, and
 * quitting stores a minute count in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BasePageManager : MonoBehaviour {

    public ResManager.Asset[] preLoadTextures;

    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            ResManager.Instance.LoadGroup(preLoadTextures, PreLoadComplete, null);
		} else {
			// With nothing to load, completion runs before StartPreLoad returns.
			PreLoadComplete (preLoadTextures);
		}
    }

    /// <summary>
    /// 添加预加载资源
    /// </summary>
    /// <param name="assets">Assets.</param>
    public void AddPreloadAssets(List<ResManager.Asset> assets)
    {
        // The caller's list is changed: its assets come first, then the existing ones.
        assets.AddRange(preLoadTextures);
        preLoadTextures = assets.ToArray();
    }

    protected virtual void PreLoadComplete(ResManager.Asset[] assetArray)
    {
    }

	protected virtual void OnDestroy()
	{
		ResManager.Instance.DisposeAll(false);
	}


    private void OnApplicationQuit()
    {
        // Ticks count 100 ns steps, so 600,000,000 ticks give 1 minute; the cast drops any
        // fraction.
        int minutes = (int)(DateTime.Now.Ticks * 0.0000001 / 60);

        PlayerPrefs.SetInt("emotionTime", minutes);

        PlayerPrefs.Save();
    }
}
