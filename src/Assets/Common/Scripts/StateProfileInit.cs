/*
 * Runs setup when its object wakes: loads state variables, the challenge graph and saved settings,
 * then chooses a profile and destroys its own GameObject. If the loaded scene is not the
 * configured first scene, any existing "testProfile" is deleted and a fresh one is created and
 * made current; otherwise the starting profile is handed to SystemGUI to load.
 */
using UnityEngine;

public class StateProfileInit : MonoBehaviour
{
    public TextAsset m_stateVars;
    public TextAsset m_challengeGraph;

    public int m_indexOfFirstScene;

    private void Awake()
    {
        StateManager.LoadStateVariables(m_stateVars);
        ChallengeGraph.Initialize(m_challengeGraph);
        GameSettings.LoadSettings();

        // Any scene index other than m_indexOfFirstScene is treated as a direct jump into play.
        if (Application.loadedLevel != m_indexOfFirstScene)
        {
			Debug.Log("Jumped into game not via title screen, using testing profile.");
			
			// If the testing profile already exists, destory it so we can recreate it
			UserProfile profile = System.Array.Find(ProfileManager.Profiles, p => p.Name == "testProfile");
			
			if (profile != null)
			{
				Debug.Log("Testing profile existed, deleting.");
				profile.Delete();
			}
			else
			{
				Debug.Log("No testing profile!");
			}
			
			// Now recreate the testing profile
			ProfileManager.SetCurrentProfile(ProfileManager.CreateProfile("testProfile"));

			if (ProfileManager.CurrentProfile == null)
			{
				Debug.LogWarning("Failed to create test profile");
			}
        }
        else
        {
            SystemGUI.ProfileToLoad = ProfileManager.GetStartingProfile();
        }
        
        // Removes the object once setup is done.
        Destroy(gameObject);
    }
}
