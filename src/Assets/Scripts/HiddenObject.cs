/*
 * Clickable hidden-object component that ignores the click position and hands itself to
 * HiddenObjectScene.GetObject when input goes down.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite), typeof(Animation))]
[AddComponentMenu("Hidden Object Scenes/HiddenObject")]
public class HiddenObject : MonoBehaviour
{
    public string m_name;
    public string PrettyName { get { return m_name; } }
    public int ChosenIndex { get; set; }

	public void OnInputDown( Vector2 position )
	{
        HiddenObjectScene.GetObject(this);
	}
};
