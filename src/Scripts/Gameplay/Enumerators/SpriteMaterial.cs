/// <summary>
/// Four material modes, numbered zero to three in declaration order.
/// </summary>
public enum SpriteMaterial
{
    Solid,
    Transparent,
    Additive,
    Multiplicative
}
