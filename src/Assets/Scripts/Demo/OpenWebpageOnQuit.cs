/*
 * On application quit, reads the first line of a text file under the data folder and opens it in
 * the browser if its URI scheme contains "http". A missing file, a non-web scheme or running in
 * the editor only logs a message. Any exception from reading or parsing is caught and logged as a
 * warning.
 */
using System.IO;
using UnityEngine;
using System;

public class OpenWebpageOnQuit : MonoBehaviour
{
	protected const string m_URLFilePath = "TextAssets/quitURL.txt";
	
	private void OnApplicationQuit()
	{
		string URLFile = Application.dataPath + Path.DirectorySeparatorChar + m_URLFilePath;
		
		FileInfo file = new FileInfo(URLFile);
		
		if (!file.Exists)
		{
			Debug.Log("No URL file found at: " + URLFile);
			return;
		}
		
		try
		{
			StreamReader sr = file.OpenText();
			
			string URL = sr.ReadLine();
			
			sr.Close();
			Uri URI = new Uri(URL);
			
			if (URI.Scheme.IndexOf("http") < 0)
			{
				Debug.LogWarning("URL found, but is not a web address.");
			}
			else if (Application.isEditor)
			{
				Debug.Log("Not going to URL because you're in the editor.");
			}
			else
			{
				Debug.Log("Going to URL: " + URL);
				Application.OpenURL(URL);
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("URL file found, but there was a problem: " + e);
		}
	}
}
