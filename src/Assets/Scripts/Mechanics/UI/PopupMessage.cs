/*
 * Asset that pairs a localised text key with an image for the popup display.
 */
using UnityEngine;

public class PopupMessage : ScriptableObject
{
    public string key;
    public Texture2D image;
}
