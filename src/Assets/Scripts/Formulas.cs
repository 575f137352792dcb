public static class Formulas
{
    // The price of the next level: the price grown by priceMultiplier for each level owned
    public static long GetBonusCost(BonusParameter.BonusParam bonus)
    {
        return (long)(bonus.price * System.Math.Pow(bonus.priceMultiplier, bonus.level));
    }
}
