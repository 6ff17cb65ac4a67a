/// <summary>
/// Input phases ZemManager moves between; NoClick is rejected by both selection handlers.
/// </summary>
public enum ZemGameState
{
    SelectGem,
    SelectBucket,
    MojoMode,
    NoClick
}
