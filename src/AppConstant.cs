/// <summary>
/// Computes a 32-bit hash of a string by XOR-ing each UTF-16 char into the running value and then
/// multiplying by a prime, and declares a keyed store for saving and reading settings.
/// </summary>
internal sealed class StringExtensions
{
    internal static uint ComputeStringHash(string str)
    {
        /////////////////////////////////////////////////////
        // http://en.wikipedia.org/wiki/Fowler_Noll_Vo_hash 참조.
        /////////////////////////////////////////////////////
        uint hash = 0;

        // A null string skips the loop and hashes to 0.
        if (str != null)
        {
            // 32-bit FNV-1 offset basis
            hash = 2166136261;

            for (int i = 0; i < str.Length; i++)
                // 32-bit FNV-1 prime
                hash = unchecked((str[i] ^ hash) * (uint)16777619);
        }

        return hash;
    }
}

namespace Ralranor.Engine
{
    public interface IApplicationSettingStorage
    {
        void SaveKey<T>(string key, T value);
        /// <summary>
        /// Reads are limited to reference types.
        /// </summary>
        T GetKey<T>(string key) where T : class;
    }
}
