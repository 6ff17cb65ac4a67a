/*
 * Shows a string as a row of quads, one per character. Each quad offsets its texture to the cell
 * of a strip ordered like stringReference. Setting display rebuilds the row only when the length
 * changes, then updates every quad's offset. Awake shows initialDisplay.
 */
using UnityEngine;
using System.Collections.Generic;

public class Number3D : MonoBehaviour
{
	public Transform plackardMesh;
	public bool centered;
	public Color tintColor = Color.white;
	public string tintShaderVar = "_TintColor";
	public string initialDisplay = "$0.00";
	public float digitWidth = 32f;
	public float digitHeight = 64f;
	public float digitSpacing = 10f;

	private string _display = string.Empty;

	private List<Transform> _plackards = new List<Transform>();

	/// <summary>
	/// Sixteen cells, so character i maps to offset i/16; for example, "5" gives 0.3125.
	/// </summary>
	private static string stringReference = "0123456789$.,-: ";

	public string display
	{
		get
		{
			return _display;
		}
		set
		{
			// Identical text returns early, so no materials are touched.
			if (_display == value)
			{
				return;
			}
			if (_display.Length != value.Length)
			{
				SetPlackardCountTo(value.Length);
			}
			_display = value;
			UpdateMaterials();
		}
	}

	public void UpdateColor()
	{
		foreach (Transform plackard in _plackards)
		{
			plackard.renderer.material.SetColor(tintShaderVar, tintColor);
		}
	}

	private void SetPlackardCountTo(int count)
	{
		int existing = _plackards.Count;
		// Quads are added or removed only at the end of the row.
		for (int i = 0; i < count - existing; i++)
		{
			Transform plackard = (Transform)Instantiate(plackardMesh);
			plackard.renderer.material.SetColor(tintShaderVar, tintColor);
			_plackards.Add(plackard);
			plackard.parent = transform;
		}
		for (int i = 0; i < existing - count; i++)
		{
			Destroy(_plackards[_plackards.Count - 1].gameObject);
			_plackards.RemoveAt(_plackards.Count - 1);
		}
		// When centred, the row starts left by half its span. With three digits, width 32 and
		// spacing 10, the positions are -42, 0 and 42.
		Vector3 start = centered ? Vector3.left * ((_plackards.Count - 1) * (digitSpacing + digitWidth)) / 2f : Vector3.zero;
		Vector3 step = new Vector3(digitWidth + digitSpacing, 0f, 0f);
		for (int i = 0; i < _plackards.Count; i++)
		{
			_plackards[i].transform.localScale = new Vector3(digitWidth, digitHeight, 1f);
			_plackards[i].transform.localPosition = start + step * i;
		}
	}

	private void UpdateMaterials()
	{
		for (int i = 0; i < _plackards.Count; i++)
		{
			int charIndex = stringReference.IndexOf(_display.Substring(i, 1));
			_plackards[i].renderer.material.mainTextureOffset = new Vector2((float)charIndex / (float)stringReference.Length, 0f);
		}
	}

	private void Awake()
	{
		display = initialDisplay;
	}
}
