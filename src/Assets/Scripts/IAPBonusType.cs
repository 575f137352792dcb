/// <summary>
/// The two kinds of bought bonus: multiplier, and passive (time warp).
/// </summary>
public enum IAPBonusType
{
    MULTIPLIER,
    PASSIVE
}
