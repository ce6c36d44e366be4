namespace STS_3RW.ViewAbstraction
{
    /// <summary>
    /// Gives the number of decimal digits a numeric field allows for the value being entered
    /// (e.g. more decimals for a small rated current). Used by fields with dynamic decimal
    /// digits; their fixed scale applies when no calculator is set.
    /// </summary>
    public delegate int DecimalScaleNumberCalculator(double value);
}
