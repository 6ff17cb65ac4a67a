/// <summary>
/// Three named values, ON, OFF and NONLOCKOUT, implicitly numbered zero to two.
/// </summary>
public enum ParticleAppearance
{
    ON,
    OFF,
    NONLOCKOUT
}
