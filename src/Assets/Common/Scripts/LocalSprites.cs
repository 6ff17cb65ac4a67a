using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// // Trivial class meant to be a place to create LocalTextures to load.
/// </summary>
[AddComponentMenu("Localization/LocalSprites")]
public class LocalSprites : MonoBehaviour
{
    // Class interface

    /// <summary>
    /// Loading handler.
    /// </summary>
    /// <param name="textureName">The name of the texture to load.</param>
	public static Texture2D GetTexture(string textureName)
	{
		// Mark this texture for loading
		if (UnusedTextures.Contains(textureName))
		{
			// Taking a texture again cancels a pending release, so it survives the next level
			// load.
			UnusedTextures.Remove(textureName);
		}
		
		LoadTexture(textureName);

		// The dictionary indexer throws KeyNotFoundException for a name that isn't in
		// LoadedTextures.
		return LoadedTextures[textureName];
	}
	
	public static void ReleaseTexture(string textureName)
	{
		// Release is deferred: the texture is destroyed only on the next level load. The set makes
		// repeated releases harmless.
		UnusedTextures.Add(textureName);
	}

    /// <summary>
    /// Internal loading code.
    /// </summary>
    /// <param name="textureName">The name of the texture to load.</param>
	protected static void LoadTexture(string textureName) 
	{
		if (LoadedTextures.ContainsKey(textureName))
		{
            return;
		}
	}

    /// <summary>
    /// Loop through the list and destroy all the textures.
    /// </summary>
	protected static void DestroyUnusedTextures() 
	{
		foreach(string textureName in UnusedTextures) 
		{
			if (LoadedTextures.ContainsKey(textureName))
			{
				Object.Destroy(LoadedTextures[textureName]); // Destroy the texture
				LoadedTextures.Remove(textureName); // Make sure the dictionary doesn't have a "dead texture" entry
			}
		}

		// Cleared after the loop, because changing the set during foreach would throw.
		UnusedTextures.Clear();
	}


    // Protected fields
	protected static Dictionary<string, Texture2D> m_loadedTextures;
	protected static Dictionary<string, Texture2D> LoadedTextures
	{
		get
		{
			// Created lazily so the static methods work before any LocalSprites instance exists.
			if (m_loadedTextures == null) 
				m_loadedTextures = new Dictionary<string, Texture2D>();
			
			return m_loadedTextures;
			}
	}

	protected static HashSet<string> m_unusedTextures;
	protected static HashSet<string> UnusedTextures
	{
		get
		{
			if (m_unusedTextures == null) 
				m_unusedTextures = new HashSet<string>();
			
			return m_unusedTextures;
			}
	}

	// Core Unity reimplementation
	protected void Awake() 
	{
		// Must persist across scenes, or OnLevelWasLoaded would stop firing after the first scene
		// change.
		DontDestroyOnLoad(gameObject);
	}

    protected IEnumerator OnLevelWasLoaded(int index)
    {
        // Waiting one frame lets other scripts call GetTexture in their own OnLevelWasLoaded and
        // rescue textures before they are destroyed.
        yield return 1;

        // Destroy unused textures after ALL OnLevelWasLoaded() finish
        DestroyUnusedTextures();
    }
}
