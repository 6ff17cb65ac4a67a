/*
 * An inventory item asset: a name, small and large icons, and four string lists.
 */
using UnityEngine;

public class InventoryItem : ScriptableObject
{
    /// <summary>
    /// Starts the name and all four arrays empty rather than null.
    /// </summary>
    public InventoryItem()
    {
        m_name = string.Empty;
        m_enablers = new string[0];
        m_disablers = new string[0];
        m_intEnablers = new string[0];
        m_intDisablers = new string[0];
    }
	
	public string m_name; 
	public SpriteUV m_icon;
    public SpriteUV m_largeIcon;
	
	public string[] m_enablers;
	public string[] m_disablers;
	
	public string[] m_intEnablers;
	public string[] m_intDisablers;
}
