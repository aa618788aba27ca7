/*
 * Stores on/off states of numbered features, grouped into named feature sets, in a bit-packed
 * states file kept beside a text identifiers file that maps each record to a set name and first
 * feature index. Every public operation takes a cross-process lock by opening a lock file
 * exclusively. It then consults an in-memory cache of record descriptors, reloads that cache from
 * the identifiers file when a lookup misses, and reads or writes single bits in the states file.
 * Records are 50 bytes: one deleted flag followed by 399 feature flags, and the Nth data line of
 * the identifiers file describes the Nth record.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using BRITETIX.WindowsAPI;

namespace BRITETIX {
	/// <summary>
	/// Bits are always read from and written to the states file, so only the record list is cached
	/// per instance; records added elsewhere are picked up when a lookup misses and the cache
	/// reloads.
	/// </summary>
	public class FeatureUnlocker {

		/// <summary>
		/// DeletedRecord has only the top bit of its first byte set, which is flag 0, the deleted
		/// flag. BlankRecord is all zeros, so a new record starts undeleted with every feature off.
		/// BitValues maps a bit offset within a byte to a mask, most significant bit first.
		/// </summary>
		static FeatureUnlocker() {
			BlankRecord = new byte[BytesPerRecord];
			DeletedRecord = new byte[BytesPerRecord];
			BitValues = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
			DeletedRecord[0] = 128;
		}

		/// <summary>
		/// The cache is loaded under the file lock, and the lock is released even if reading fails,
		/// so a constructed instance holds no lock.
		/// </summary>
		public FeatureUnlocker() {
			LocateStorageFolderAndPrepareFilenames();
			GetLock();
			try {
				LoadRecordInfoCacheFromFile();
			}
			finally {
				ReleaseLock();
			}
		}

		/// <summary>
		/// Builds the storage folder from the shell-returned folder plus the application name and
		/// version subfolders, then the three file paths inside it. A failing shell call or a
		/// nonzero result becomes an exception, so the constructor never continues with empty
		/// paths.
		/// </summary>
		protected void LocateStorageFolderAndPrepareFilenames() {
			const string ApplicationName = "Contoso\\Pack feature activation";
			const string ApplicationVersion = "1.0";

			fStoreFilename = "";
			fIdentifiersFilename = "";
			fLockFilename = "";
			StringBuilder SB = new StringBuilder(260);
			bool RetreivedPath;
			try {
				// A return value of 0 means success; the path is written into SB, which is sized
				// for 260 characters.
				RetreivedPath = WindowsAPI.SystemFunctions.SHGetFolderPath(IntPtr.Zero, 26, IntPtr.Zero, 0, SB) == 0;
			}
			catch (Exception E) {
				throw new Exception("Exception occurred calling SystemFunctions.SHGetFolderPath:" + "\r\n" + E.Message);
			}
			if (RetreivedPath) {
				fStorageFolder = SB.ToString();
				fStorageFolder = Path.Combine(StorageFolder, ApplicationName);
				fStorageFolder = Path.Combine(StorageFolder, ApplicationVersion);
				fStoreFilename = Path.Combine(StorageFolder, "states.dat");
				fIdentifiersFilename = Path.Combine(StorageFolder, "identifiers.dat");
				fLockFilename = Path.Combine(StorageFolder, "lock.lck");
			}
			else {
				throw new Exception("Unable to retreive application data folder's path.");
			}
		}

		protected void LoadRecordInfoCacheFromFile() {
			string Line;
			int LineIndex;

			// OpenOrCreate creates an empty file on first use, which gives an empty cache.
			using (FileStream IdentifiersFile = GetFileStream(fIdentifiersFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
				RecordInfoCache.Clear();
				using (StreamReader SR = new StreamReader(IdentifiersFile)) {
					LineIndex = 0;
					while (true) {
						Line = SR.ReadLine();
						if (Line == null) {
							break;
						}
						if (Line == "") {
							break;
						}
						if (LineIndex != 0) {
							AddLineToCache(Line, LineIndex);
						}
						LineIndex++;
					}
				}
			}
		}

		/// <summary>
		/// Creates the parent folder if needed before opening. With KeepTryingIfItFails set, a
		/// failed open is retried every 100 ms; GetLock relies on this to wait while another holder
		/// has the lock file open exclusively.
		/// </summary>
		protected FileStream GetFileStream(string Filename, bool KeepTryingIfItFails = false, FileMode mode = FileMode.OpenOrCreate, FileAccess access = FileAccess.ReadWrite, FileShare share = FileShare.None) {
			FileStream Result;

			string DirectoryName = Path.GetDirectoryName(Filename);
			if (!Directory.Exists(DirectoryName)) {
				Directory.CreateDirectory(DirectoryName);
			}
			if (KeepTryingIfItFails) {
				using (Stopwatch SW = new Stopwatch()) {
					SW.Start();
					Result = null;
					while ((Result == null)) {
						try {
							Result = new FileStream(Filename, mode, access, share);
						}
						catch {
							Result = null;
							if (SW.Milliseconds >= 30000) {
								throw;
							}
						}
						if (Result == null) {
							Thread.Sleep(100);
						}
					}
				}
			}
			else {
				Result = new FileStream(Filename, mode, access, share);
			}
			return Result;
		}

		protected void AddLineToCache(string Line, int LineIndex) {
			int txtEntryIndex = Line.IndexOf(':');
			if (txtEntryIndex < 0) {
				return;
			}
			string txtBaseIndex = Line.Substring(0, txtEntryIndex);
			txtBaseIndex = txtBaseIndex.Trim();
			int BaseIndex = Delphi.StrToIntDef(txtBaseIndex, -1);
			if (BaseIndex < 0) {
				return;
			}
			if ((BaseIndex % FeatureStatesPerRecord) != 0) {
				return;
			}
			string txtName = Line.Substring(txtEntryIndex + 1);
			txtName = txtName.Trim();
			if (txtName.Length < 2) {
				return;
			}
			if (txtName[0] != '\"') {
				return;
			}
			if (txtName[txtName.Length - 1] != '\"') {
				return;
			}
			txtName = txtName.Substring(1, txtName.Length - 2);
			RecordInfo NewRecordInfo = new RecordInfo();
			NewRecordInfo.UpperCaseFeatureSetName = txtName.ToUpper();
			NewRecordInfo.FilePosition = (LineIndex - 1) * BytesPerRecord;
			NewRecordInfo.FirstFeatureIndex = BaseIndex;
			RecordInfoCache.Add(NewRecordInfo);
		}

		/// <summary>
		/// Turns a flag number within a record into a byte offset and a bit mask. For example, flag
		/// 11 lands in byte BaseFilePosition + 1 with mask BitValues[3] = 16. Within each byte,
		/// flags run from bit 7 down to bit 0.
		/// </summary>
		protected void GetBitPosInfo(int BaseFilePosition, int FlagNo, out int FilePosition, out int BitValue) {
			FilePosition = BaseFilePosition;
			FilePosition += FlagNo / 8;
			int i8 = (FlagNo % 8);
			BitValue = BitValues[i8];
		}

		protected bool ReadBooleanState(FileStream fs, int BaseFilePosition, int FlagNo) {
			int BytePos, BitValue;
			GetBitPosInfo(BaseFilePosition, FlagNo, out BytePos, out BitValue);
			fs.Position = BytePos;
			int CurByte = fs.ReadByte();
			return ((CurByte & BitValue) != 0);
		}

		/// <summary>
		/// Does a read-modify-write of one byte, rewinding before the write because ReadByte
		/// advances the position. The mask 255 ^ BitValue clears only the chosen bit.
		/// </summary>
		protected void WriteBooleanState(FileStream fs, int BaseFilePosition, int FlagNo, bool Value) {
			int BytePos, BitValue;
			GetBitPosInfo(BaseFilePosition, FlagNo, out BytePos, out BitValue);
			fs.Position = BytePos;
			int CurByte = fs.ReadByte();
			if (Value) {
				CurByte |= BitValue;
			}
			else {
				CurByte &= (255 ^ BitValue);
			}
			fs.Position = BytePos;
			fs.WriteByte((byte)CurByte);
		}

		/// <summary>
		/// A set can have several records, one per block of 399 features, and any cached record
		/// with this name whose flag 0 is clear counts. The do-while visits indexes 0 to Count - 1
		/// and is skipped for an empty cache.
		/// </summary>
		protected bool FeatureSetExistsInCacheAndDoesntReferToADeletedRecord(string UpperCaseFeatureSetName, FileStream StatesFileStream) {
			int i;
			RecordInfo CurRecordInfo;

			int ha = RecordInfoCache.Count - 1;
			i = 0;
			if (i <= ha) {
				ha++;
				do {
					CurRecordInfo = RecordInfoCache[i];
					if (CurRecordInfo.UpperCaseFeatureSetName == UpperCaseFeatureSetName) {
						bool RecordDeleted = ReadBooleanState(StatesFileStream, CurRecordInfo.FilePosition, 0);
						if (!RecordDeleted) {
							return true;
						}
					}
					i++;
				} while (i != ha);
			}
			return false;
		}

		#region DiskLock and Lock

		/// <summary>
		/// The open lock file stream is the lock, since FileShare.None keeps other processes out
		/// until ReleaseLock. Calling GetLock while already holding it does nothing, so the indexer
		/// can call it again after a reload.
		/// </summary>
		protected void GetLock() {
			if (Lock == null) {
				Lock = GetFileStream(fLockFilename, true, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			}
		}

		/// <summary>
		/// The field is cleared before disposing, so Locked reads false even if Dispose throws.
		/// </summary>
		protected void ReleaseLock() {
			FileStream LockToBeDisposed;
			LockToBeDisposed = Lock;
			Lock = null;
			if (LockToBeDisposed != null) {
				LockToBeDisposed.Dispose();
			}
		}
		#endregion
		#region Feature Storage
		/// <summary>
		/// Exposed as FeatureActive to languages that use named indexers. Set names compare
		/// case-insensitively because every lookup upper-cases them.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("FeatureActive")]
		public bool this[string FeatureSetName, int FeatureIndex] {
			// Set finds or creates the record that holds FeatureIndex, then clears that record's
			// deleted flag and writes the feature bit. The finally block releases the lock whether
			// or not it was taken.
			set {
				try {
					RecordInfo CurRecordInfo;
					int BitPos;
					int NewFilePosition;
					int NewFirstFeatureIndex;
					string UpperCaseFeatureSetName = FeatureSetName.ToUpper();
						// A cache hit skips the reload; on a miss, the cache is reloaded under the
						// lock in case another process has added the record.
						CurRecordInfo = FindRecordInCache(UpperCaseFeatureSetName, FeatureIndex);
					if (CurRecordInfo == null) {
						GetLock();
						LoadRecordInfoCacheFromFile();
							CurRecordInfo = FindRecordInCache(UpperCaseFeatureSetName, FeatureIndex);
						if (CurRecordInfo == null) {
							// No record exists, so one blank 50-byte record is appended to the
							// states file and a matching line to the identifiers file. The header
							// goes first when the identifiers file is empty, which keeps line N
							// after the header paired with record N.
							using (FileStream LocalStateFile = GetFileStream(fStoreFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
								using (FileStream LocalIdentifiersFile = GetFileStream(fIdentifiersFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
									LocalStateFile.Position = LocalStateFile.Length;
									NewFilePosition = (int)LocalStateFile.Position;
									LocalStateFile.Write(BlankRecord, 0, BytesPerRecord);
									LocalIdentifiersFile.Position = LocalIdentifiersFile.Length;
									using (StreamWriter NewIdentifierLine = new StreamWriter(LocalIdentifiersFile)) {
										NewIdentifierLine.AutoFlush = false;
										// Rounds down to the start of the block: feature 800 gives
										// 798.
										NewFirstFeatureIndex = (FeatureIndex / FeatureStatesPerRecord) * FeatureStatesPerRecord;
										if (LocalIdentifiersFile.Position == 0) {
											NewIdentifierLine.WriteLine("Warning: You are advised not to edit this file using a text editor without a thorough understanding of it.  Screwing it up would not be too tricky!");
										}
										// The name is written with its original casing, and
										// AddLineToCache upper-cases it on reload.
										NewIdentifierLine.WriteLine(NewFirstFeatureIndex.ToString() + ":" + "\"" + FeatureSetName + "\"");
										NewIdentifierLine.Flush();
									}
								}
							}
							CurRecordInfo = new RecordInfo();
							CurRecordInfo.UpperCaseFeatureSetName = UpperCaseFeatureSetName;
							CurRecordInfo.FilePosition = NewFilePosition;
							CurRecordInfo.FirstFeatureIndex = NewFirstFeatureIndex;
							RecordInfoCache.Add(CurRecordInfo);
						}
					}
					// Feature flags start at 1 because flag 0 is the deleted flag. For example,
					// feature 400 is index 1 in the block starting at 399, so it uses flag 2.
					BitPos = (int)(FeatureIndex % FeatureStatesPerRecord);
					BitPos = BitPos + 1;
					GetLock();
					using (FileStream LocalStateFile = GetFileStream(fStoreFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
						// Writing to a record marks it live again, so a set removed by
						// DeleteFeatureSet comes back as soon as any of its features is set.
						WriteBooleanState(LocalStateFile, CurRecordInfo.FilePosition, 0, false);
						WriteBooleanState(LocalStateFile, CurRecordInfo.FilePosition, BitPos, value);
					}
				}
				finally {
					ReleaseLock();
				}
			}
			// Get returns false when no record covers the feature, and it does not create one.
			get {
				RecordInfo CurRecordInfo;
				int BitPos;
				string UpperCaseFeatureSetName;
				bool Result;
				try {
					UpperCaseFeatureSetName = FeatureSetName.ToUpper();
					CurRecordInfo = FindRecordInCache(UpperCaseFeatureSetName, FeatureIndex);
					if (CurRecordInfo == null) {
						GetLock();
						LoadRecordInfoCacheFromFile();
						CurRecordInfo = FindRecordInCache(UpperCaseFeatureSetName, FeatureIndex);
					}
					if (CurRecordInfo == null) {
						Result = false;
					}
					else {
						BitPos = (int)(FeatureIndex % FeatureStatesPerRecord);
						BitPos = BitPos + 1;
						GetLock();
						using (FileStream LocalStateFile = GetFileStream(fStoreFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
							Result = ReadBooleanState(LocalStateFile, CurRecordInfo.FilePosition, BitPos);
						}
					}
				}
				finally {
					ReleaseLock();
				}
				return Result;
			}
		}

		/// <summary>
		/// Looks up the record by upper-cased name and block start using the list's BinarySearch,
		/// which orders entries through RecordInfo.CompareTo. Only a non-negative result is treated
		/// as found.
		/// </summary>
		private RecordInfo FindRecordInCache(string UpperCaseFeatureSetName, int FeatureIndex) {
			int BaseIndex;
			int CacheIndex;
			RecordInfo Compare;
			RecordInfo Result = null;
			BaseIndex = ((FeatureIndex / FeatureStatesPerRecord) * FeatureStatesPerRecord);
			Compare = new RecordInfo();
			Compare.FirstFeatureIndex = BaseIndex;
			Compare.UpperCaseFeatureSetName = UpperCaseFeatureSetName;
			CacheIndex = RecordInfoCache.BinarySearch(Compare);
			if (CacheIndex >= 0) {
				Result = RecordInfoCache[CacheIndex];
			}
			return Result;
		}

		public bool GetFeatureActive(string FeatureSetName, int FeatureIndex) {
			return this[FeatureSetName, FeatureIndex];
		}


		/// <summary>
		/// Overwrites every record of the set with DeletedRecord, so the deleted flag is set and
		/// all feature bits read false afterwards. The records and their identifier lines stay in
		/// place for reuse.
		/// </summary>
		public void DeleteFeatureSet(string FeatureSetName) {
			int i;
			RecordInfo CurRecordInfo;

			string UpperCaseFeatureSetName = FeatureSetName.ToUpper();
			GetLock();
			try {
				LoadRecordInfoCacheFromFile();
				using (FileStream StateFile = GetFileStream(fStoreFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
					int ha = RecordInfoCache.Count - 1;
					i = 0;
					if (i <= ha) {
						ha++;
						do {
							CurRecordInfo = RecordInfoCache[i];
							if (CurRecordInfo.UpperCaseFeatureSetName == UpperCaseFeatureSetName) {
								StateFile.Position = CurRecordInfo.FilePosition;
								StateFile.Write(DeletedRecord, 0, BytesPerRecord);
							}
							i++;
						} while (i != ha);
					}
				}
			}
			finally {
				ReleaseLock();
			}
		}


		/// <summary>
		/// Checks the current cache first and reloads from the identifiers file only when no live
		/// record is found, holding the lock throughout.
		/// </summary>
		public bool FeatureSetExists(string FeatureSetName) {
			string UpperCaseFeatureSetName = FeatureSetName.ToUpper();
			bool Result;
			GetLock();
			try {
				using (FileStream StateFile = GetFileStream(fStoreFilename, false, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
					Result = FeatureSetExistsInCacheAndDoesntReferToADeletedRecord(UpperCaseFeatureSetName, StateFile);
					if (!Result) {
						LoadRecordInfoCacheFromFile();
						Result = FeatureSetExistsInCacheAndDoesntReferToADeletedRecord(UpperCaseFeatureSetName, StateFile);
					}
				}
			}
			finally {
				ReleaseLock();
			}
			return Result;
		}
		#endregion
		#region State file format
		/*
		50 bytes per record available for each feature set for which up to 399 features can be registered
		
		record[0].FileByteIndex 000
		Bit 7 - FlagNo  0 : Deleted
		Bit 6 - FlagNo  1 : Feature 0
		Bit 5 - FlagNo  2 : Feature 1
		Bit 4 - FlagNo  3 : ...
		Bit 3 - FlagNo  4
		Bit 2 - FlagNo  5
		Bit 1 - FlagNo  6
		Bit 0 - FlagNo  7
		record[0].FileByteIndex 001
		Bit 7 - FlagNo  8
		Bit 6 - FlagNo  9
		Bit 5 - FlagNo 10
		Bit 4 - FlagNo 11
		Bit 3 - FlagNo 12
		Bit 2 - FlagNo 13
		Bit 1 - FlagNo 14
		Bit 0 - FlagNo 15
		
		record[0].FileByteIndex 049
		Bit 7 - FlagNo 392
		Bit 6 - FlagNo 393
		Bit 5 - FlagNo 394
		Bit 4 - FlagNo 395
		Bit 3 - FlagNo 396
		Bit 2 - FlagNo 397
		Bit 1 - FlagNo 398
		Bit 0 - FlagNo 399 : Feature 398
		record[1].FileByteIndex 050
		Bit 7 - FlagNo  0 : Deleted
		Bit 6 - FlagNo  1 : Feature 0
		Bit 5 - FlagNo  2
		Bit 4 - FlagNo  3
		Bit 3 - FlagNo  4
		Bit 2 - FlagNo  5
		Bit 1 - FlagNo  6
		Bit 0 - FlagNo  7
		
		 */
		#endregion

		const int BytesPerRecord = 50;
		/// <summary>
		/// 50 bytes hold 400 flags; flag 0 is the deleted flag, leaving 399 for features. Each
		/// record therefore covers feature indexes BaseIndex to BaseIndex + 398.
		/// </summary>
		const int FeatureStatesPerRecord = 399;

		#region Working variables
		private static byte[] BlankRecord;
		private static byte[] DeletedRecord;
		private static readonly int[] BitValues;
		/// <summary>
		/// Holds descriptors of records read from the identifiers file plus any this instance
		/// created; LoadRecordInfoCacheFromFile rebuilds it.
		/// </summary>
		private BRITETIX.GenericTypes.OrderedList<RecordInfo> RecordInfoCache = new BRITETIX.GenericTypes.OrderedList<RecordInfo>();
		private string fStoreFilename;
		private string fIdentifiersFilename;
		private string fLockFilename;
		private string fStorageFolder;
		/// <summary>
		/// Non-null exactly while this instance holds the lock file open.
		/// </summary>
		private FileStream Lock;
		#endregion






		protected string StatesFileFilename {
			get { return fStoreFilename; }
			set { fStoreFilename = value; }
		}
		protected string IdentifiersFileFilename {
			get { return fIdentifiersFilename; }
			set { fIdentifiersFilename = value; }
		}
		protected string LockFileFilename {
			get { return fLockFilename; }
			set { fLockFilename = value; }
		}
		protected bool Locked {
			get { return Lock != null; }
		}
		protected bool Unlocked {
			get { return Lock == null; }
		}
		public string StorageFolder {
			get { return fStorageFolder; }
		}
	}

	#region Structs
	/// <summary>
	/// Describes one record: the set name, the first feature index it covers and its byte offset in
	/// the states file. CompareTo orders by name, then by first feature index, which is the key
	/// FindRecordInCache searches on.
	/// </summary>
	internal class RecordInfo : IComparable {
		public string UpperCaseFeatureSetName { get; set; }
		public int FirstFeatureIndex { get; set; }
		public int FilePosition { get; set; }
		#region IComparable Members

		public int CompareTo(object obj) {
			RecordInfo O = (RecordInfo)obj;
			int Result = UpperCaseFeatureSetName.CompareTo(O.UpperCaseFeatureSetName);
			if (Result == 0) {
				Result = FirstFeatureIndex.CompareTo(O.FirstFeatureIndex);
			}
			return Result;
		}

		#endregion
	}
	#endregion
}
