/// <summary>
/// Node of a binary decoding tree: leaves carry a symbol, inner nodes two children.
/// </summary>
internal sealed class HuffmanNode
{
	internal bool IsLeaf;

	internal ushort Symbol;

	internal HuffmanNode Left;

	internal HuffmanNode Right;
}
