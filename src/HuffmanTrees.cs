/// <summary>
/// Holds the two decoding trees a coded block uses: literal/length and distance.
/// </summary>
internal sealed class HuffmanTrees
{
	internal HuffmanNode LiteralTree;

	internal HuffmanNode DistanceTree;
}
