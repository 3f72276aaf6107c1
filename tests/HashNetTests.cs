/*
 * Checks HashNet against published GOST R 34.11-94 digests, then for consistency: an explicit
 * length limits the bytes hashed, a file hashes like its contents, a missing file raises an error
 * naming it, and Compare accepts only equal bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GARVODEX.SECURITY;
using Xunit;

public class HashNetTests
{
    /// <summary>
    /// Hashes a whole array into a fresh 32-byte buffer; the file test uses it as its reference.
    /// </summary>
    static byte[] Hash(byte[] data) => HashNet.Calculate(data, data.Length, new byte[32]);

    // Published GOST R 34.11-94 vectors with the test parameters; the input is text repeated `times` times.
    // The last, from rhash 1.4.3, carries out of two words whose top bits are both set.
    [Theory]
    [InlineData("", 1, "ce85b99cc46752fffee35cab9a7b0278abb4c2d2055cff685af4912c49490f8d")]
    [InlineData("abc", 1, "f3134348c44fb1b2a277729e2285ebb5cb5e0f29c975bc753b70497c06a4d51d")]
    [InlineData("This is message, length=32 bytes", 1, "b1c466d37519b82e8319819ff32595e047a28cb6f83eff1c6916a815a637fffa")]
    [InlineData("Suppose the original message has length = 50 bytes", 1, "471aba57a60a770d3a76130635c1fbea4ef14de51f78b4ae57dd893b62f55208")]
    [InlineData("U", 128, "53a3a3ed25180cef0c1d85a074273e551c25660a87062a52d926a9e8fe5733a4")]
    [InlineData("\u00ff", 64, "13416c4ec74a63c3ec90cb1748fd462c7572c6c6b41844e48cc1184d1e916098")]
    public void Buffer_HashMatchesKnownVector(string text, int times, string hex)
    {
        byte[] data = Encoding.Latin1.GetBytes(string.Concat(Enumerable.Repeat(text, times)));
        byte[] hash = new byte[32];

        // Assert.Same shows the result is the caller's buffer filled in place, not a new array.
        Assert.Same(hash, HashNet.Calculate(data, data.Length, hash));
        Assert.Equal(hex, Convert.ToHexStringLower(hash));
    }

    [Fact]
    public void Buffer_HashesOnlyTheFirstLengthBytes()
    {
        byte[] data = Encoding.ASCII.GetBytes("abcdef");

        // Only the first 3 bytes, abc, are hashed, so the digest equals the abc vector above.
        Assert.Equal("f3134348c44fb1b2a277729e2285ebb5cb5e0f29c975bc753b70497c06a4d51d",
            Convert.ToHexStringLower(HashNet.Calculate(data, 3, new byte[32])));
    }

    [Fact]
    public void File_HashEqualsHashOfItsContents()
    {
        // The array is 32868 bytes from a fixed seed, not a multiple of 32, so it ends in a
        // partial block.
        byte[] data = new byte[2 * 16384 + 100];
        new Random(7).NextBytes(data);
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, data);
            Assert.Equal(Hash(data), HashNet.Calculate(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void File_MissingThrowsApplicationExceptionNamingIt()
    {
        // A fresh GUID name in the temp folder makes it practically certain no such file exists.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        var e = Assert.Throws<ApplicationException>(() => HashNet.Calculate(path));
        Assert.Contains(path, e.Message);
    }

    [Theory]
    [InlineData("abc", "abc", true)]
    [InlineData("abc", "abd", false)]
    [InlineData("abc", "abcd", false)]
    [InlineData("abc", null, false)]
    [InlineData(null, "abc", false)]
    public void Compare_TrueOnlyForEqualBytes(string? left, string? right, bool expected)
    {
        byte[]? h1 = left == null ? null : Encoding.ASCII.GetBytes(left);
        byte[]? h2 = right == null ? null : Encoding.ASCII.GetBytes(right);

        // The null-forgiving operator only quiets the compiler; nulls do reach Compare, which must
        // return false.
        Assert.Equal(expected, HashNet.Compare(h1!, h2!));
    }
}
