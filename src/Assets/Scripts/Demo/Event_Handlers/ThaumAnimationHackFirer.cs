/*
 * Gives a parameterless method that starts the thaumometer animation on the linked component.
 */
using UnityEngine;

public class ThaumAnimationHackFirer : MonoBehaviour
{
	public ThaumAnimationHack m_tah;
	
	public void MakeThaumometerAnimate()
	{
		m_tah.Go();
	}
}
