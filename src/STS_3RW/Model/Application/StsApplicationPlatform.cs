namespace STS_3RW.Model.Application
{
    /// <summary>
    /// The host the engine runs in. Only <see cref="Standard"/> offers custom motors and loads;
    /// the mobile and web platforms leave them out.
    /// </summary>
    public enum StsApplicationPlatform
    {
        OX1,
        Standard,
        STSNet,
        XCRS
    }
}
