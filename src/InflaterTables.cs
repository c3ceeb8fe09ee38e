/// <summary>
/// Tables and tree building for Inflater, from RFC 1951: the code-length order, length and
/// distance bases with their extra bits, canonical codes and the fixed trees.
/// </summary>
internal static class InflaterTables
{
	internal static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

	private static readonly int[] lengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };

	private static readonly int[] lengthExtra = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };

	internal static readonly int[] DistanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };

	internal static readonly int[] DistanceExtraBits = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

	/// <summary>
	/// Literals 0-143 take 8 bits, 144-255 9, 256-279 7, 280-287 8; the 30 distances 5 each.
	/// </summary>
	internal static readonly HuffmanTrees FixedTrees = CreateFixedTrees();

	/// <summary>
	/// Base length and extra bits of a length symbol, 257 to 285.
	/// </summary>
	internal static void GetLengthBase(int symbol, out int baseValue, out int extraBits)
	{
		baseValue = lengthBase[symbol - 257];
		extraBits = lengthExtra[symbol - 257];
	}

	internal static CodeEntry[] CodesFromLengths(int[] lengths)
	{
		CodeEntry[] codes = new CodeEntry[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			codes[i].Code = lengths[i];
		}
		AssignCanonicalCodes(codes);
		return codes;
	}

	/// <summary>
	/// Turns the lengths held in Code into Bits, and Code into each symbol's canonical code:
	/// shorter codes first, and within one length in symbol order.
	/// </summary>
	internal static void AssignCanonicalCodes(CodeEntry[] codes)
	{
		int max = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			codes[i].Bits = codes[i].Code;
			max = System.Math.Max(max, codes[i].Bits);
		}
		int[] count = new int[max + 1];
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].Bits > 0)
			{
				count[codes[i].Bits]++;
			}
		}
		int[] next = new int[max + 1];
		int code = 0;
		for (int bits = 1; bits <= max; bits++)
		{
			code = (code + count[bits - 1]) << 1;
			next[bits] = code;
		}
		for (int i = 0; i < codes.Length; i++)
		{
			codes[i].Code = codes[i].Bits > 0 ? next[codes[i].Bits]++ : 0;
		}
	}

	/// <summary>
	/// A decoding tree: one level a bit, the code's top bit first, 1 to the right.
	/// </summary>
	internal static HuffmanNode BuildTree(CodeEntry[] codes)
	{
		HuffmanNode root = new HuffmanNode();
		for (int symbol = 0; symbol < codes.Length; symbol++)
		{
			HuffmanNode node = root;
			for (int bit = codes[symbol].Bits - 1; bit >= 0; bit--)
			{
				if (((codes[symbol].Code >> bit) & 1) == 1)
				{
					node = node.Right ?? (node.Right = new HuffmanNode());
				}
				else
				{
					node = node.Left ?? (node.Left = new HuffmanNode());
				}
			}
			if (node != root)
			{
				node.IsLeaf = true;
				node.Symbol = (ushort)symbol;
			}
		}
		return root;
	}

	internal static HuffmanTrees BuildTrees(CodeEntry[] literalCodes, CodeEntry[] distanceCodes)
	{
		HuffmanTrees trees = new HuffmanTrees();
		trees.LiteralTree = BuildTree(literalCodes);
		trees.DistanceTree = BuildTree(distanceCodes);
		return trees;
	}

	private static HuffmanTrees CreateFixedTrees()
	{
		int[] literals = new int[288];
		for (int i = 0; i < 288; i++)
		{
			literals[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
		}
		int[] distances = new int[30];
		for (int i = 0; i < 30; i++)
		{
			distances[i] = 5;
		}
		return BuildTrees(CodesFromLengths(literals), CodesFromLengths(distances));
	}
}
