/*
 * Decompresses a Huffman-coded, back-reference stream that it reads bit by bit from a Stream.
 * CopyStream drives an InflateDecoder. Its Read alternates between ReadBlockHeader, which picks
 * the block kind and its trees, and ReadBlockData, which fills the caller's buffer. BitReader
 * serves bits least significant first, and raw bytes for stored blocks. OutputWindow keeps the
 * last 32769 output bytes so matches can copy earlier output. A match longer than the space left
 * in the caller's buffer is held in pendingLength and distance and finished by the next Read, so
 * decoder state carries over between calls.
 */
using System;
using System.IO;

internal sealed class Inflater
{
	/// <summary>
	/// Decodes the whole input into output in chunks of up to 4096 bytes. The loop ends when Read
	/// returns 0, which here happens only once the final block is done.
	/// </summary>
	public static void CopyStream(Stream input, Stream output)
	{
		byte[] buf = new byte[4096];
		InflateDecoder decoder = new InflateDecoder(input);
		int read;
		while ((read = decoder.Read(buf, 0, buf.Length)) > 0)
		{
			output.Write(buf, 0, read);
		}
	}

	public sealed class InflateDecoder
	{
		public InflateDecoder(Stream input)
		{
			this.bitReader = new BitReader(input);
		}

		/// <summary>
		/// Fills up to count bytes and returns how many were written; a result below count means
		/// the final block ended. Once finished is set, every later call returns 0.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0 || this.finished)
			{
				return 0;
			}
			int total = 0;
			while (total < count)
			{
				// A blockType below 0 means no block is open, so a header is read. ReadBlockHeader
				// returns false only after the final block has already been consumed.
				while (this.blockType < 0 && !this.finished)
				{
					this.finished = !this.ReadBlockHeader();
				}
				if (this.finished)
				{
					break;
				}
				int produced = this.ReadBlockData(buffer, offset + total, count - total);
				if (produced > 0)
				{
					total += produced;
				}
				else
				{
					// Zero bytes from an open block means it has run out (stored length used up or
					// end symbol seen), so the next pass reads a new header.
					this.blockType = -1;
				}
			}
			return total;
		}

		/// <summary>
		/// Reads a 1-bit final flag and a 4-bit block type. Type 14 is a stored block whose 16-bit
		/// length is read after byte alignment and XORed with a constant. Type 7 uses the prebuilt
		/// fixed trees, and type 4 reads its own trees from the stream.
		/// </summary>
		private bool ReadBlockHeader()
		{
			if (this.finalBlock)
			{
				return false;
			}
			this.blockStart = this.bitReader.bitPosition;
			this.finalBlock = this.bitReader.ReadBits(1) > 0;
			this.blockType = this.bitReader.ReadBits(4);
			if (this.blockType == 14)
			{
				// Stored data starts on a byte boundary, so the leftover bits of the current byte
				// are dropped first.
				this.bitReader.AlignToByte();
				int length = this.bitReader.ReadBits(16) ^ 0x85F2;
				this.storedRemaining = length;
				this.trees = null;
				this.blockEnded = true;
			}
			else if (this.blockType == 7)
			{
				this.trees = InflaterTables.FixedTrees;
				this.blockEnded = false;
				this.storedRemaining = 0;
			}
			else if (this.blockType == 4)
			{
				CodeEntry[] literalCodes;
				CodeEntry[] distanceCodes;
				this.ReadDynamicTrees(this.bitReader, out literalCodes, out distanceCodes);
				this.storedRemaining = 0;
				this.trees = InflaterTables.BuildTrees(literalCodes, distanceCodes);
				this.blockEnded = false;
			}
			this.position = this.bitReader.bitPosition;
			return true;
		}

		/// <summary>
		/// Writes decoded bytes at buffer[offset..] and returns how many it produced. For a stored
		/// block with 5 bytes left and count 3, it copies 3 raw bytes, leaves storedRemaining at 2
		/// and returns 3. For coded blocks it first finishes any pending match, then decodes
		/// symbols until count reaches 0 or the end symbol 256 appears.
		/// </summary>
		private int ReadBlockData(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (this.blockType == 14)
			{
				if (this.storedRemaining > 0)
				{
					int read = Math.Min(count, this.storedRemaining);
					read = this.bitReader.ReadRaw(buffer, offset, read);
					// Stored bytes go into the window too, so later matches can refer back to
					// them.
					this.window.WriteBytes(buffer, offset, read);
					this.storedRemaining -= read;
					count -= read;
					offset += read;
				}
			}
			else if (!this.blockEnded)
			{
				if (this.pendingLength > 0)
				{
					this.CopyMatch(buffer, ref offset, ref count);
				}
				while (count > 0)
				{
					int symbol = DecodeSymbol(this.bitReader, this.trees.LiteralTree);
					this.blockEnded = (symbol == 256);
					if (this.blockEnded)
					{
						break;
					}
					if (symbol < 256)
					{
						buffer[offset++] = (byte)symbol;
						this.window.WriteByte((byte)symbol);
						count--;
					}
					else if (symbol <= 285)
					{
						int length = ReadLength(this.bitReader, symbol);
						int dist = ReadDistance(this.bitReader, this.trees.DistanceTree);
						// A distance must point inside the window and not before the first byte
						// ever written. For example, after 10 bytes of output a distance of 11 is
						// rejected.
						if (dist <= 0 || dist > this.window.size || dist > this.window.totalWritten)
						{
							throw new InvalidDataException("Invalid match distance.");
						}
						this.distance = dist;
						// The length is held here so that a match cut short by a full buffer
						// resumes on the next call.
						this.pendingLength = length;
						this.CopyMatch(buffer, ref offset, ref count);
					}
				}
			}
			this.position = this.bitReader.bitPosition;
			return offset - start;
		}

		/// <summary>
		/// Copies min(pendingLength, count) bytes of the current match. Only min(length, distance)
		/// bytes are fetched from history and then repeated, which handles overlapping matches:
		/// distance 2 over "ab" with length 5 gives "ababa". Each piece is also written to the
		/// window, so a resumed match reads the right history.
		/// </summary>
		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(this.pendingLength, count);
			byte[] chunk = this.window.ReadFromHistory(this.distance, Math.Min(length, this.distance));
			count -= length;
			this.pendingLength -= length;
			while (length > chunk.Length)
			{
				Array.Copy(chunk, 0, buffer, offset, chunk.Length);
				offset += chunk.Length;
				length -= chunk.Length;
				this.window.WriteBytes(chunk, 0, chunk.Length);
			}
			Array.Copy(chunk, 0, buffer, offset, length);
			offset += length;
			this.window.WriteBytes(chunk, 0, length);
		}

		/// <summary>
		/// Decodes and drops count bytes. Returns false if the data ended before that many bytes
		/// were produced.
		/// </summary>
		public bool SkipBytes(int count)
		{
			byte[] array = new byte[1024];
			int read;
			while (count > 0 && (read = this.Read(array, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}
			return count <= 0;
		}

		/// <summary>
		/// Decodes and drops everything up to the end of the final block.
		/// </summary>
		public void Discard()
		{
			byte[] array = new byte[1024];
			while (this.Read(array, 0, 1024) > 0)
			{
			}
		}

		/// <summary>
		/// Walks the tree one bit at a time, going Right on 1 and Left on 0, until it reaches a
		/// leaf. Reaching null means the bits match no code.
		/// </summary>
		private static int DecodeSymbol(BitReader reader, HuffmanNode node)
		{
			while (node != null && !node.IsLeaf)
			{
				node = ((reader.ReadBits(1) > 0) ? node.Right : node.Left);
			}
			if (node == null)
			{
				throw new InvalidDataException("Invalid Huffman code.");
			}
			return node.Symbol;
		}

		/// <summary>
		/// The length is the base from GetLengthBase plus the value of that symbol's extra bits,
		/// read from the stream.
		/// </summary>
		private static int ReadLength(BitReader reader, int symbol)
		{
			int baseValue;
			int extraBits;
			InflaterTables.GetLengthBase(symbol, out baseValue, out extraBits);
			if (extraBits > 0)
			{
				return baseValue + reader.ReadBits(extraBits);
			}
			return baseValue;
		}

		/// <summary>
		/// Decodes a distance symbol, then adds the value of its extra bits to its DistanceBase
		/// entry.
		/// </summary>
		private static int ReadDistance(BitReader reader, HuffmanNode tree)
		{
			int symbol = DecodeSymbol(reader, tree);
			int baseValue = InflaterTables.DistanceBase[symbol];
			int extraBits = InflaterTables.DistanceExtraBits[symbol];
			if (extraBits > 0)
			{
				return baseValue + reader.ReadBits(extraBits);
			}
			return baseValue;
		}

		/// <summary>
		/// Reads the counts (257-288 literal/length codes, 1-32 distance codes, 4-19 code-length
		/// codes) and builds a tree for the code lengths. It then decodes both length lists in one
		/// run, so a repeat may cross from literals into distances.
		/// </summary>
		private void ReadDynamicTrees(BitReader reader, out CodeEntry[] literalCodes, out CodeEntry[] distanceCodes)
		{
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] codeLengths = new int[19];
			for (int i = 0; i < codeLengthCount; i++)
			{
				// Code lengths arrive in the permuted order of CodeLengthOrder. Entries that are not
				// sent stay at 0.
				codeLengths[InflaterTables.CodeLengthOrder[i]] = reader.ReadBits(3);
			}
			CodeEntry[] codeLengthCodes = InflaterTables.CodesFromLengths(codeLengths);
			HuffmanNode codeLengthTree = InflaterTables.BuildTree(codeLengthCodes);
			int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
			literalCodes = new CodeEntry[literalCount];
			for (int j = 0; j < literalCount; j++)
			{
				// The first literalCount lengths belong to literals; the rest are read for
				// distances below.
				literalCodes[j].Code = lengths[j];
			}
			InflaterTables.AssignCanonicalCodes(literalCodes);
			distanceCodes = new CodeEntry[distanceCount];
			for (int k = 0; k < distanceCount; k++)
			{
				distanceCodes[k].Code = lengths[k + literalCount];
			}
			InflaterTables.AssignCanonicalCodes(distanceCodes);
		}

		/// <summary>
		/// Decodes count code lengths. Symbols 0-15 are lengths, 16 repeats the previous length 3-6
		/// times, 17 means 3-10 zeros and 18 means 11-138 zeros. Zeros are skipped rather than
		/// written, since the array starts at 0. Every run is checked against count so it can't
		/// pass the end of the array.
		/// </summary>
		private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			int i = 0;
			while (i < count)
			{
				int symbol = DecodeSymbol(reader, tree);
				if (symbol < 16)
				{
					lengths[i] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					// At i == 0 there is no previous length for symbol 16 to copy.
					if (i == 0 || i + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					for (int j = 0; j < repeat; j++)
					{
						lengths[i + j] = lengths[i - 1];
					}
					// Minus one because the shared i++ below adds the last step: repeat 4 at i=10
					// fills 10-13 and leaves i at 14.
					i += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					if (i + zeros > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					i += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					if (i + zeros > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					i += zeros - 1;
				}
				i++;
			}
			return lengths;
		}

		private BitReader bitReader;

		private HuffmanTrees trees;

		private bool finalBlock;

		private int storedRemaining;

		private long blockStart;

		private long position;

		private bool finished;

		private int pendingLength;

		private bool blockEnded;

		private OutputWindow window = new OutputWindow(32769);

		private int blockType = -1;

		private int distance = -1;
	}

	/// <summary>
	/// Serves bits least significant first from a 32-bit buffer that is refilled one byte at a
	/// time, and counts every bit handed out in bitPosition.
	/// </summary>
	private sealed class BitReader
	{
		internal BitReader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// On an empty buffer, ReadBits(3) loads one byte, returns its low 3 bits and leaves 5 bits
		/// available. At end of stream ReadByte gives -1, and the checked cast throws
		/// OverflowException.
		/// </summary>
		internal int ReadBits(int count)
		{
			this.bitPosition += count;
			int needed = count - (this.available - this.consumed);
			while (needed > 0)
			{
				this.buffer |= checked((uint)this.stream.ReadByte()) << this.available;
				this.available += 8;
				needed -= 8;
			}
			// (1 << count) - 1 keeps the low count bits; count 16 gives 0xFFFF.
			int result = (int)(this.buffer >> this.consumed) & ((1 << count) - 1);
			this.consumed += count;
			if (this.available == this.consumed)
			{
				this.consumed = (this.available = 0);
				this.buffer = 0u;
			}
			else if (this.consumed >= 8)
			{
				// Once at least a byte is used, the buffer shifts down, so later refills at bit
				// offset available stay within the 32 bits.
				this.buffer >>= this.consumed;
				this.available -= this.consumed;
				this.consumed = 0;
			}
			return result;
		}

		/// <summary>
		/// Drops the unread bits of the current byte but still counts them in bitPosition.
		/// </summary>
		internal void AlignToByte()
		{
			if (this.available != this.consumed)
			{
				this.bitPosition += this.available - this.consumed;
			}
			this.available = (this.consumed = 0);
			this.buffer = 0u;
		}

		/// <summary>
		/// Reads bytes straight from the stream, bypassing the bit buffer, so callers first empty
		/// that buffer with AlignToByte.
		/// </summary>
		internal int ReadRaw(byte[] target, int offset, int count)
		{
			int read = this.stream.Read(target, offset, count);
			this.bitPosition += read << 3;
			return read;
		}

		private uint buffer;

		private int consumed;

		private int available;

		private Stream stream;

		internal long bitPosition;
	}

	/// <summary>
	/// Circular buffer of the last size bytes of output. position is the next write slot, and
	/// totalWritten counts every byte ever written, which is used to reject distances reaching
	/// before the start.
	/// </summary>
	private sealed class OutputWindow
	{
		internal OutputWindow(int size)
		{
			this.size = size;
			this.data = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			this.data[this.position++] = value;
			if (this.position >= this.size)
			{
				this.position = 0;
			}
			this.totalWritten += 1L;
		}

		internal void WriteBytes(byte[] source, int offset, int count)
		{
			this.totalWritten += count;
			// When a write fills the whole window, only the last size bytes are kept and position
			// goes back to 0.
			if (count >= this.size)
			{
				Array.Copy(source, offset + count - this.size, this.data, 0, this.size);
				this.position = 0;
				return;
			}
			// The write wraps: with size 10, position 8 and count 5, 2 bytes go to slots 8-9 and 3
			// to slots 0-2, and position becomes 3.
			if (this.position + count > this.size)
			{
				int first = this.size - this.position;
				int rest = this.position + count - this.size;
				Array.Copy(source, offset, this.data, this.position, first);
				Array.Copy(source, offset + first, this.data, 0, rest);
				this.position = rest;
				return;
			}
			Array.Copy(source, offset, this.data, this.position, count);
			this.position += count;
			if (this.position == this.size)
			{
				this.position = 0;
			}
		}

		/// <summary>
		/// Returns length bytes starting distance bytes back from position; CopyMatch keeps length
		/// at or below distance.
		/// </summary>
		internal byte[] ReadFromHistory(int distance, int length)
		{
			byte[] result = new byte[length];
			if (this.position < distance)
			{
				// The start lies before slot 0, so it wraps to the end. With size 10, position 2,
				// distance 5 and length 4, tail is 3, so slots 7-9 are copied and then slot 0.
				int tail = distance - this.position;
				if (tail >= length)
				{
					Array.Copy(this.data, this.size - tail, result, 0, length);
				}
				else
				{
					Array.Copy(this.data, this.size - tail, result, 0, tail);
					Array.Copy(this.data, 0, result, tail, length - tail);
				}
			}
			else
			{
				Array.Copy(this.data, this.position - distance, result, 0, length);
			}
			return result;
		}

		private byte[] data;

		private int position;

		internal int size;

		internal long totalWritten;
	}
}
