							/*
							 * A collectible that stays hidden if its bool state variable is
							 * already set, and otherwise plays one of its animation clips at
							 * random. Clicking it sets the variable, gives one animated
							 * Thaumometer hit at its position, and hides it. Hiding disables the
							 * renderer, moves the hierarchy to the ignore layer and stops the
							 * child particle emitter.
							 */
							using UnityEngine;

#pragma warning disable 109

												public class CrystalFairy : MonoBehaviour 
												{
	public string m_stateVar;
	
	protected void Start()
	{
		if(StateManager.GetBool(m_stateVar))
		{
			Hide();
		}
		else if(animation && animation.GetClipCount() > 0)
		{
			string[] anims = new string[animation.GetClipCount()];
			
			int i = 0;
			
			foreach(AnimationState state in animation)
			{
				anims[i] = state.name;
				++i;
			}
			
			animation.clip = animation[anims[Randomx.Index(anims.Length)]].clip;
			animation.Play();
		}
	}
	
	public void OnInputUp(Vector2 position)
	{
		StateManager.Set(m_stateVar, true);
		Thaumometer.GiveAnimatedHit(1, transform.position);
		
		if(animation)
		{
			animation.Stop();
		}
		
		Hide ();
	}
	
	protected void Hide()
	{
		renderer.enabled = false;
		Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		transform.GetComponentInChildren<ParticleEmitter>().emit = false;
	}
}
