using UnityEngine;

/// <summary>
/// A variant of MoveToNode that checks to see if the upgrade has been paid for before
/// moving.
/// </summary>
[AddComponentMenu("Game Building/Move To Node Through Paywall")]
public class MoveToNodeThroughPaywall : MoveToNode, ILockoutWatcher
{
	/// <summary>
	/// Changes behavior to test to see if the pay wall has been paid for first.
	/// </summary>
	public override void ExecuteMove()
	{
		// The sound plays whether the move goes to the destination or to the paywall.
		TransitionSounds.Play();
		if(FullVersionUpgrade.Unlocked)
		{
			if(m_whiteOut)
			{
				SceneLoader.LoadSceneThroughWhite(m_nodeName);
			}
			else
			{
				SceneLoader.LoadSceneThroughBlack(m_nodeName);
			}
		}
		else
		{
  			// The real destination is recorded first. The paywall scene is then loaded in its
  			// place with the same fade colour.
  			FullVersionUpgrade.NextSceneName = m_nodeName;
			if(m_whiteOut)
			{
				SceneLoader.LoadSceneThroughWhite(FullVersionUpgrade.PayWallSceneName);
			}
			else
			{
				SceneLoader.LoadSceneThroughBlack(FullVersionUpgrade.PayWallSceneName);
			}
		}
	}
}
