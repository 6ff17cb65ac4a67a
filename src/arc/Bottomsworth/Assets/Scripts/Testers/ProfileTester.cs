/*
 * Debug panel for user profiles. It shows one row per profile with a button that makes it current
 * and a DELETE button, plus a field and button to create a named profile. When a profile is
 * current, it also shows that profile's testString, with buttons to set it to the profile name and
 * to save.
 */
using UnityEngine;

[AddComponentMenu("")]
public class ProfileTester : MonoBehaviour
{
	private string m_newProfileName = string.Empty;

  private void OnGUI() {
    GUILayout.BeginArea(new Rect(0,0,320,500));

    bool switchVisit = false;
    UserProfile visit = null;
    UserProfile kill = null;
    for (int i=0; i<ProfileManager.Profiles.Length; i++) {
      GUILayout.BeginHorizontal();
			if (GUILayout.Button(ProfileManager.Profiles[i].Name)) {
        switchVisit = true;
        visit = ProfileManager.Profiles[i];
			}

			if (GUILayout.Button("DELETE")) {
        kill = ProfileManager.Profiles[i];
			}
      GUILayout.EndHorizontal();
    }

    // Switching and deleting happen only after the loop over ProfileManager.Profiles has finished.
    if (switchVisit) {
			ProfileManager.SetCurrentProfile(visit);
    }

    if (kill != null) {
      kill.Delete();
    }

		GUILayout.BeginHorizontal();
    m_newProfileName = GUILayout.TextField(m_newProfileName);
    if (GUILayout.Button("Create Profile")) {
      ProfileManager.CreateProfile(m_newProfileName);
    }
    GUILayout.EndHorizontal();

    GUILayout.Label ("Current Profile:");
    GUILayout.Label (ProfileManager.CurrentProfile == null ? "NULL" : ProfileManager.CurrentProfile.Name);

    if (ProfileManager.CurrentProfile != null) {
      GUILayout.Label(StateManager.GetString("testString"));
      if (GUILayout.Button("SET")) {
        StateManager.Set("testString", ProfileManager.CurrentProfile.Name);
      }

      if (GUILayout.Button("SAVE")) {
        ProfileManager.CurrentProfile.Save();
      }
    }

    GUILayout.EndArea();
  }
}
