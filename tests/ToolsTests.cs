/*
 * Checks that Tools.Plus adds a 32-bit value to little-endian bytes, carrying between bytes.
 */
using GARVODEX.SECURITY;
using Xunit;

public class ToolsTests
{
    [Fact]
    public void Plus_AddsLittleEndianBytesWithCarry()
    {
        // 0x0000FF01 + 0x00000101 = 0x00010002
        Assert.Equal(new byte[] { 0x02, 0x00, 0x01, 0x00 }, Tools.Plus(new byte[] { 0x01, 0xFF, 0x00, 0x00 }, 0x0101u));
    }
}
