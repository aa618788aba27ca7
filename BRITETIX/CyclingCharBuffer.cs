using System;
using System.Text;

namespace BRITETIX
{

	/// <summary>
	/// 
	/// Least Recently Added Characters 
	/// Most Recently Added Characters  
	/// 
	/// a b c d e f g h i j k l m
	/// | | | | | | | | | | | |  
	/// 
	///                 o p q r
	///                 | | | |	=> [n o p q r]
	///                 
	/// 
	/// a b c d e f g h i j k l m
	///             | | | | | | |  
	/// 
	///             h i j k l m
	///             | | | | | |	=> [h i j k l m] -> Overflowing adding [n o p q r] to [a b ... m]
	///             
	/// </summary>
	public class CyclingCharBuffer
	{
		char[] Buffer;
		public int BufferSize { 
			get {
				return fBufferSize;
			} 
			set {
				if (value != fBufferSize)
				{
					// Snapshot oldest-to-newest before replacing the array, then re-add; shrinking
					// keeps only the newest value characters, e.g. "abcde" resized to 3 keeps
					// "cde".
					string CurStr = ToString();
					// Zero or negative sizes are not guarded: zero makes the later modulo divide
					// by zero, negative fails allocation.
					Buffer = new char[value];
					ValidCharCount = 0;
					NextDestIndex = 0;
					fBufferSize = value;
					for (int i = 0; i < CurStr.Length; i++)
					{
						Add(CurStr[i]);
					}
				}
			} 
		}
		private int fBufferSize;
		private int NextDestIndex;
		private int ValidCharCount;
		

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="_BufferSize">maximum size of the buffer</param>
		public CyclingCharBuffer(int _BufferSize)
		{
			fBufferSize = _BufferSize;
			Buffer = new char[fBufferSize];
			NextDestIndex = 0;
			ValidCharCount = 0;
		}

		/// <summary>
		/// Add a character to the buffer. Oldest characters are removed from the buffer as the buffer fills.
		/// </summary>
		/// <param name="item"></param>
		public void Add(char item)
		{
			Buffer[NextDestIndex] = item;
			// Wraps the write position, so once full each add overwrites the oldest character.
			NextDestIndex = (NextDestIndex + 1) % fBufferSize;
			// Count saturates at capacity; from then on NextDestIndex also marks the oldest
			// character.
			if (ValidCharCount < fBufferSize)
			{
				ValidCharCount++;
			}
		}

		/// <summary>
		/// </summary>
		/// <returns>The characters added to the buffer, ordered from least to most recently added</returns>
		public override string ToString()
		{
			StringBuilder CurOutput = new StringBuilder(ValidCharCount);

			// retrieve the characters from the buffer
			int CharsRetrieved = 0;
			// Walks backwards from the newest character, wrapping from index 0 to the end, e.g.
			// size 4, next 1: reads 0, 3, 2, 1.
			int NextIndex = NextDestIndex;
			while (CharsRetrieved < ValidCharCount)
			{
				NextIndex--; // the most recently written to location is one less than the next to be written to
				if (NextIndex < 0)
				{
					NextIndex = fBufferSize - 1;
				}
				CurOutput.Append(Buffer[NextIndex]);
				CharsRetrieved++;
			}

			// as the characters have been entered last first, we need to reorder
			StringBuilder FinalOutput = new StringBuilder(CurOutput.Length);
			// Reverse the newest-first read so the result runs oldest to newest.
			NextIndex = CurOutput.Length - 1;
			while (NextIndex >= 0)
			{
				FinalOutput.Append(CurOutput[NextIndex]);
				NextIndex--;
			}

			return FinalOutput.ToString();
		}

		/// <summary>
		/// Compares a string with the most recently added characters to the buffer
		/// </summary>
		/// <param name="CompareString">the string to be compared with the most recently added characters</param>
		/// <returns>false if there are not as many characters in the buffer as there are in CompareString, or if the character values don't match. Otherwise true.</returns>
		public bool CompareWithMostRecentlyAddedCharacters(string CompareString)
		{
			// Also rejects sequences longer than the capacity; an empty string always matches.
			if (CompareString.Length > ValidCharCount)
			{
				return false;
			}

			// retrieve the characters from the buffer
			int CharsRetrieved = CompareString.Length;
			int NextIndex = NextDestIndex;
			// Compare from the last character backwards so it lines up with the newest buffered
			// character.
			int CompareIndex = CompareString.Length - 1;
			while (CharsRetrieved > 0)
			{
				NextIndex--; // the most recently written to location is one less than the next to be written to
				if (NextIndex < 0)
				{
					NextIndex = fBufferSize - 1;
				}

				if (Buffer[NextIndex] != CompareString[CompareIndex])
				{
					return false;
				}

				CompareIndex--;
				CharsRetrieved--;
			}

			return true;
		}
	}
}
