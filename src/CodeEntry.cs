/// <summary>
/// Bit length and code value for one symbol. Callers fill in Code before the InflaterTables helpers
/// process the array.
/// </summary>
internal struct CodeEntry
{
	public int Bits;

	public int Code;
}
