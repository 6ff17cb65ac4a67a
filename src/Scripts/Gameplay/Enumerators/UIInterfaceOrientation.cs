/// <summary>
/// The values are explicit: LandscapeRight is 3, LandscapeLeft is 4, and none is 0.
/// </summary>
public enum UIInterfaceOrientation
{
    // unity editor requires valid enum value
    Portrait            = 1,
    PortraitUpsideDown  = 2,
    LandscapeLeft       = 4,
    LandscapeRight      = 3
}
