/*
 * Tracks how many instances of one named item are still to be found and shows the localised name
 * with the remaining count on a TextMesh. Add and Remove adjust the counts, and UpdateName
 * rewrites the text and reports true once none remain, switching to a half-transparent material.
 */
using UnityEngine;

[RequireComponent( typeof( TextMesh ) )]
[AddComponentMenu("Hidden Object Scenes/HiddenObjectLabel")]
public class HiddenObjectLabel : MonoBehaviour
{
	protected static Material m_fadedFontMaterial;
    protected int m_currentCount;
    protected int m_totalCount;
    protected string m_name = string.Empty;

	protected Material FadedFontMaterial
	{
		get
		{
			// The faded material is static, so it is built once from whichever label reads it
			// first and is then shared by all labels.
			if ( !m_fadedFontMaterial )
			{
				m_fadedFontMaterial = new Material( renderer.material );
				Color fadedColor = m_fadedFontMaterial.color;
				fadedColor.a *= 0.5f;
				m_fadedFontMaterial.color = fadedColor;
			}

			return m_fadedFontMaterial;
		}
	}

    public string Name { get { return m_name; } }

    public void Add( string newName )
    {
        m_name = newName;
        // Each Add also resets the remaining count to the new total. For example, three Adds then
        // one Remove show "name x 2"; at zero the text shows the total, "name x 3".
        m_currentCount = ++m_totalCount;
    }

    public void Remove()
    {
        --m_currentCount;
    }

    public void Clear()
    {
        m_name = string.Empty;
        m_currentCount = 0;
        m_totalCount = 0;
    }

    public bool UpdateName()
    {
		string prettyName = string.Empty;
		if ( m_name != string.Empty )
		{
			prettyName = LocalText.Get( m_name );
		}

        if ( m_currentCount == 0 )
        {
            GetComponent<TextMesh>().text = prettyName + ( m_totalCount > 1 ? " x " + m_totalCount : string.Empty );
			renderer.material = FadedFontMaterial;
			return true;
        }
        else
        {
            GetComponent<TextMesh>().text = prettyName + ( m_totalCount > 1 ? " x " + m_currentCount : string.Empty );
        }
		return false;
    }
}
