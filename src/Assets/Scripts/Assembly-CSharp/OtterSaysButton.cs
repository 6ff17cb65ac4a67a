using UnityEngine;

/// <summary>
/// An individual button used on the otter memory puzzle.
/// </summary>
public class OtterSaysButton : MonoBehaviour
{
	/// <summary>
	/// The owner of the buttons: everything must be vitally 
	/// interconnected!
	/// </summary>
	public OtterSaysPuzzle Owner { get; set; }
	
	/// <summary>
	/// Must equal the 1-based button number used in the puzzle's sequence.
	/// </summary>
	public int m_index;
	
	/// <summary>
	/// Buttons take no input until the puzzle activates and calls TurnOn.
	/// </summary>
	private void Awake()
	{
		// Turn off input using layers.
		gameObject.layer = Layer.IgnoreRaycast;
	}
	
	/// <summary>
	/// Turns this button on by giving it an input layer.
	/// </summary>
    public void TurnOn()
    {
		gameObject.layer = Layer.Default;
    }

    public void OnInputUp()
    {
		Owner.ButtonHit(m_index);
    }

    public void Pop()
    {
        GetComponentInChildren<ParticleEmitter>().Emit();
    }
}
