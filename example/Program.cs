// Example: hashes each argument with GARVODEX.SECURITY.HashNet and prints the hash as hex.
// Usage: dotnet run --project example -- ARG...   where ARG is a file path or -t TEXT.
using System;
using System.Collections.Generic;
using System.Text;
using GARVODEX.SECURITY;

var hashes = new List<byte[]>();
try
{
    for (int i = 0; i < args.Length; i++)
    {
        if (args[i] == "-t" && i + 1 < args.Length)
        {
            byte[] data = Encoding.UTF8.GetBytes(args[++i]);
            hashes.Add(HashNet.Calculate(data, data.Length, new byte[32]));
        }
        else
        {
            hashes.Add(HashNet.Calculate(args[i]));
        }
        Console.WriteLine(Convert.ToHexStringLower(hashes[^1]));
    }
}
catch (ApplicationException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
if (hashes.Count == 2)
{
    Console.WriteLine(HashNet.Compare(hashes[0], hashes[1]));
}
return 0;
