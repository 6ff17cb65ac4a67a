/*
 * Sets a boolean state flag, then plays the item-acquisition animation from the sprite's position
 * using the sprite's UV and material. Skip sets the same flag, so skipping leaves the same game
 * state as playing.
 */
using System;
using System.Collections;

using UnityEngine;

[AddComponentMenu("")]
public class GetItemAction : Action
{
	public Sprite m_sprite;
	public InventoryItem m_item;
	
	public string m_stateVar = String.Empty;
	
	
	
	
	
	public override string ActionName
	{
		get { return "Get Item"; }
	}
	
	public override bool RequiresCritical
	{
		get { return true; }
	}
	
	
	
	
	
	protected override IEnumerator _StartAction()
	{
		SpriteUV uv = m_sprite.GetSpriteUV();
		SpriteMaterial mat = m_sprite.SpriteMaterial;
		
		StateManager.Set(m_stateVar, true);
		
		yield return InventoryDisplay.AnimateItemAcquisition(
			m_item,
			m_sprite.transform,
			uv,
			mat );
	}
	
	public override void Skip()
	{
		StateManager.Set(m_stateVar, true);
	}
}
