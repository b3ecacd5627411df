// Decompresses an LZFSE file: LzfseSharp.Example <input.lzfse> <output>
using LzfseSharp;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: LzfseSharp.Example <input.lzfse> <output>");
    return 1;
}

using (var input = File.OpenRead(args[0]))
using (var output = File.Create(args[1]))
{
    await LzfseDecoder.DecompressAsync(input, output);
}

Console.WriteLine($"{args[0]} -> {args[1]} ({new FileInfo(args[1]).Length} bytes)");
return 0;
