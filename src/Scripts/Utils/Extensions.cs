public static class Extensions
{
    public static string[] StringUnits = { "K", "M", "B", "T", "q", "Q" };

    // Below 1000 the number itself, else one decimal at most (cut, not rounded) and its unit: 1.5K, 12M
    public static string ToShortString(this long value)
    {
        int unit = -1;
        long divisor = 1;
        while (unit < StringUnits.Length - 1 && value / divisor >= 1000)
        {
            divisor *= 1000;
            unit++;
        }
        if (unit < 0)
        {
            return value.ToString();
        }
        long tenths = value / (divisor / 10);
        return (tenths / 10) + (tenths % 10 > 0 ? "." + tenths % 10 : "") + StringUnits[unit];
    }
}
