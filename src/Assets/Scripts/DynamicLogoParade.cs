using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads individual logo pngs from a directory named "Logos" that is expected to be
/// found in "xxx_Data/TextAssets/" of the compiled game. Those textures are used to
/// play a brief animation for each logo in sequence before moving to the next scene.
/// </summary>
public class DynamicLogoParade : MonoBehaviour
{
	[SerializeField] private Animation m_animation;
	[SerializeField] private Renderer m_renderer;
	[SerializeField] private string m_nextScene;
	
	private List<Texture2D> logos;
    	
	private void Start()
	{	
        StartCoroutine(AcquireImagesAndGo());
	}

	private IEnumerator AcquireImagesAndGo()
	{
	    bool noMoreImages = false;
        int count = 0;
		logos = new List<Texture2D>();
	    
        //Load them all.
        while(!noMoreImages)
        {
            // Logos must be numbered from Logo0 upward. The first missing number ends the scan, so
            // with Logo0 and Logo2 present only Logo0 is shown.
            string path = Application.dataPath + Path.DirectorySeparatorChar + "TextAssets/Logos/Logo" + count + ".png";
            Debug.Log("Checking path: " + path);
            if(File.Exists(path))
            {
                WWW www = new WWW("file://" + path);
                // Yielding the WWW suspends this coroutine until the file has finished loading.
                yield return www;
                
                if(www.error == null)
                {
                    Debug.Log("Found logo!");
                    logos.Add(www.texture);
                    count++;
                } else
                {
                    Debug.Log("There was a WWW error: " + www.error);
                    // A failed load also ends the scan, so no logo after a broken file is tried.
                    noMoreImages = true;
                }
            } else {
            	Debug.Log("File doesn't exist.");
            	noMoreImages = true;
            }
        }
		
		Debug.Log("Found " + count + " logos to display.");
        
		int x = 0;
		while ( x < logos.Count )
		{
		    m_renderer.material.mainTexture = logos[x];
            Debug.Log("Playing animation for logo " + x);
			m_animation.Play();
			// Each logo is shown for one clip length, then rewound so the next texture starts from
			// the first frame.
			yield return new WaitForSeconds(m_animation.clip.length);
			m_animation.Rewind();
            x++;
		}

        Debug.Log("Going to next scene.");
		GoToNextScene();
	}
	
	/// <summary>
	/// Input skips the rest of the parade straight to the next scene.
	/// </summary>
	private void OnInputDown()
	{
		GoToNextScene();
	}
	
	private void GoToNextScene()
	{
		m_animation.Rewind();
		for( int i = 0; i < logos.Count ; i++)
        {
            // The loaded textures are destroyed before the level change.
            Destroy(logos[i]);
        }
            
		Application.LoadLevel(m_nextScene);
	}
}
