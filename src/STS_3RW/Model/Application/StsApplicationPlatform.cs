namespace STS_3RW.Model.Application
{
    /// <summary>
    /// The host the engine runs in; only <see cref="Standard"/> offers custom motors and loads.
    /// </summary>
    public enum StsApplicationPlatform
    {
        OX1,
        Standard,
        STSNet,
        XCRS
    }
}
