/*
 * A vertical meter whose fill eases toward mojo each frame. The y scale equals the shown fraction,
 * the texture tiles ten times per full height, and it scrolls faster when fuller. SetMojoTo jumps
 * to a value without easing.
 */
using UnityEngine;

public class MojoMeterDisplay : MonoBehaviour
{
	private float _target;

	private float _displayed;

	private Vector3 _startScale;

	private Vector3 _startPosition;

	private float _scrollPosition;

	public float animationFactor = 5f;
	public float scrollFactor = 10f;
	public float maxScrollRate = 10f;

	public float mojo
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
		}
	}

	public void SetMojoTo(float value)
	{
		_target = _displayed = value;
	}

	private void Start()
	{
		_startScale = transform.localScale;
		_startPosition = transform.position;
	}

	private void Update()
	{
		_displayed += (_target - _displayed) * animationFactor * Time.deltaTime;
		transform.localScale = new Vector3(_startScale.x, _startScale.y * _displayed, _startScale.z);
		// Shifting by half the missing height keeps the bottom edge fixed; at 0.5 fill the centre
		// drops by a quarter of the full height.
		transform.position = _startPosition - transform.up * _startScale.y * (1f - _displayed) / 2f;
		// Scroll speed grows with the square of the fill, capped at maxScrollRate per second.
		_scrollPosition -= Mathf.Min(_displayed * _displayed * Time.deltaTime * scrollFactor, maxScrollRate * Time.deltaTime);
		renderer.material.mainTextureScale = new Vector2(1f, 10f * _displayed);
		renderer.material.mainTextureOffset = new Vector2(0f, _scrollPosition);
	}
}
