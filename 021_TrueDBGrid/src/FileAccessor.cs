using System;
using System.Text;
using System.IO;
using C1.Win.TrueDBGrid;
using C1.Win.TrueDBGrid.Localization;

// Helper class to deal similarly with most file types.
internal class FileAccessor
{
	#region DECLARATIONS
	/// <summary>
	/// One FileStream is shared by every reader and writer below, so they all move the same
	/// position and CloseAll must close them before the stream itself.
	/// </summary>
	private FileStream fileStream;
	private StreamReader fileStreamReader;
	private BinaryReader fileBinaryReader;		
	private BinaryWriter fileBinaryWriter;
	private StreamWriter fileStreamWriter;		
	private string filePath;
	/// <summary>
	/// Decides whether OpenFile also builds readers and writers for the opened stream; it is
	/// exposed as AutoCreateReaders.
	/// </summary>
	private bool autoCreateReaders;
	/// <summary>
	/// Used only by CreateTextWriter; null means the StreamWriter default encoding.
	/// </summary>
	private Encoding encoding;
	#endregion DECLARATIONS

	#region INITIALIZATION

	internal FileAccessor()
	{
		InitClassMembers();
	}

	internal FileAccessor(string filePath)
	{
		InitClassMembers();
		this.filePath = filePath;
	}

	internal FileAccessor(string filePath, Encoding encoding)
	{
		InitClassMembers();
		this.filePath = filePath;
		this.encoding = encoding;
	}

	/// <summary>
	/// Initialize the class's member
	/// </summary>
	private void InitClassMembers()
	{
		fileStream = null;
		fileStreamReader = null;
		fileBinaryReader = null;
		fileBinaryWriter = null;
		fileStreamWriter = null;
		// An empty path is the "not set" marker that OpenFile rejects with an exception.
		filePath = "";
	}

	#endregion INITIALIZATION

	#region FILE METHODS

	/// <summary>
	/// Open the file and associate the filestream with the file
	/// </summary>
	/// <param name="fileMode"></param>
	/// <param name="fileAccess"></param>
	/// <param name="fileShare"></param>
	/// <returns></returns>
	internal FileProcessingResult OpenFile(FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
	{
		// A path that was never set throws instead of returning a result code, unlike a missing
		// file or an open failure.
		if (filePath == "")
		{
			throw new Exception(Strings.FilePathNotInitialized);
		}

		bool enableCreate = false;
		// These modes may create the file, so a missing file is not an error for them; Open and
		// Truncate need an existing file.
		if (fileMode == FileMode.Create || fileMode == FileMode.CreateNew || fileMode == FileMode.Append || fileMode == FileMode.OpenOrCreate)
		{
			enableCreate = true; // set flag to indicate that new file will be created if does not exists already
		}

		// if File does not already exist and may not be created then return file not found
		if ((!File.Exists(filePath)) && (enableCreate == false))
		{
			return FileProcessingResult.ProcessingResultFileNotFound;
		}

		// try to create filestream
		try
		{
			// Any failure here (access denied, sharing conflict, bad path) is caught and reported
			// as an open error rather than thrown.
			fileStream = new FileStream(filePath, fileMode, fileAccess, fileShare);
		}
		catch
		{
			// fileStream is still null at this point when the constructor threw, so this only
			// closes a stream left by an earlier open.
			if (fileStream != null)
			{
				fileStream.Close();
			}
			return FileProcessingResult.ProcessingResultFileOpenError;
		}
		// When the flag is false, only the raw FileStream exists after a successful return;
		// callers must call the Create*Reader/Writer methods before any read or write, or those
		// throw "not initialized".
		if (!autoCreateReaders)
		{
			return FileProcessingResult.ProcessingResultSuccess;
		}

		// create reader based on file access type desired		
		switch(fileAccess)
		{
			case FileAccess.Read:
				// Readers and writers built here ignore the encoding field; only CreateTextWriter
				// applies it.
				fileStreamReader = new StreamReader(fileStream);
				fileBinaryReader = new BinaryReader(fileStream);
				break;
			case FileAccess.ReadWrite:
				fileStreamReader = new StreamReader(fileStream);
				fileBinaryReader = new BinaryReader(fileStream);
				fileStreamWriter = new StreamWriter(fileStream);
				fileBinaryWriter = new BinaryWriter(fileStream);
				break;
			case FileAccess.Write:
				fileStreamWriter = new StreamWriter(fileStream);
				fileBinaryWriter = new BinaryWriter(fileStream);
				break;
			default:
				break;
		}		

		return FileProcessingResult.ProcessingResultSuccess;
	}		

	/// <summary>
	/// Open the file for reading only and associate stream reader and binary reader with the filestream
	/// </summary>
	/// <returns></returns>
	internal FileProcessingResult OpenForReading(bool createReaders)
	{
		this.autoCreateReaders = createReaders;
		return this.OpenFile(FileMode.Open, FileAccess.Read, FileShare.Read);
	}

	/// <summary>
	/// Open the file for writing only and associate stream writer and binary writer with the filestream
	/// </summary>
	/// <returns></returns>
	internal FileProcessingResult OpenForWriting(bool createReaders)
	{
		this.autoCreateReaders = createReaders;
		// FileMode.Open here means the file must already exist, otherwise
		// ProcessingResultFileNotFound is returned.
		return this.OpenFile(FileMode.Open, FileAccess.Write, FileShare.Write);
	}

	/// <summary>
	/// Open the file for writing and reading and associate all types of readers and writers withe the filestream
	/// </summary>
	/// <returns></returns>
	internal FileProcessingResult OpenForReadWrite(bool createReaders)
	{
		this.autoCreateReaders = createReaders;
		return this.OpenFile(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
	}

	/// <summary>
	/// Create the file for writing only and associate stream writer and binary writer with the filestream
	/// </summary>
	/// <returns></returns>
	internal FileProcessingResult CreateFile(bool createReaders)
	{
		this.autoCreateReaders = createReaders;
		// FileMode.Create truncates an existing file to zero length, so any previous content is
		// lost.
		return this.OpenFile(FileMode.Create, FileAccess.Write, FileShare.Write);
	}

	/// <summary>
	/// Create the file for writing only and associate stream writer and binary writer with the filestream
	/// </summary>
	/// <returns></returns>
	internal FileProcessingResult CreateFileOverwrite(bool createReaders)
	{
		this.autoCreateReaders = createReaders;
		return this.OpenFile(FileMode.Create, FileAccess.Write, FileShare.Write);
	}	


	/// <summary>
	/// Get a block of bytes from the filestream, starting at the given offset
	/// </summary>
	/// <param name="offset">Offset to begin read from</param>
	/// <param name="bytesToRead">Number of bytes to read</param>
	/// <param name="bytesRead">Number of bytes actually read</param>
	/// <returns></returns>
	internal byte[] ReadStreamBytes(long offset, long bytesToRead, out long bytesRead)
	{
		if (offset < 0 || bytesToRead < 0)
		{
			// Negative offsets are rejected here, whereas Read treats a negative offset as
			// "current position".
			throw new ArgumentOutOfRangeException();
		}

		if(fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		// The buffer always has the requested length; when fewer bytes are read, the tail stays
		// zero and only bytesRead tells the valid length.
		byte[] bytesBuffer = new byte[bytesToRead];
		
		// set start bytes
		fileStreamReader.BaseStream.Seek(offset, SeekOrigin.Begin);
		
		// read in the bytes
		bytesRead = fileStreamReader.BaseStream.Read(bytesBuffer, 0, (int) bytesToRead);
		
		// return no bytes
		if (bytesRead <= 0)
		{
			return null;
		}           		

		return bytesBuffer;
	}

	/// <summary>
	/// Gets a block of bytes from the current position of the filestream. 
	/// </summary>
	/// <returns></returns>
	internal byte[] ReadStreamBlock(long size, out long bytesRead)
	{
		// check for invalid params
		if (size < 0)
		{
			throw new ArgumentOutOfRangeException();
		}

		if(fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		// initialize byte buffer
		byte[] bytesBuffer = new byte[size];
		
		// read in the bytes
		bytesRead = fileStreamReader.BaseStream.Read(bytesBuffer, 0, (int) size);		
		
		// return null when no bytes were read
		if (bytesRead <= 0)
		{
			return null;
		}           		

		return bytesBuffer;
	}


	/// <summary>
	/// Read bytes
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="bytesToRead"></param>
	/// <returns></returns>
	internal byte[] ReadByteArrayAt(long offset, int bytesToRead)
	{
		// The unboxing cast must match the type Read puts in retVal; for Int16 that is short, for
		// Single it is float, otherwise the cast throws InvalidCastException.
		return (byte[]) Read(offset, bytesToRead, FileDataType.FileDataTypeBytes);
	}

	/// <summary>
	/// Read bytes
	/// </summary>
	/// <param name="bytesToRead"></param>
	/// <returns></returns>
	internal byte[] ReadByteArray(int bytesToRead)
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadByteArrayAt(-1, bytesToRead);
	}

	#region READ CHAR

	/// <summary>
	/// Read characters
	/// </summary>
	/// <param name="charsToRead"></param>
	/// <returns></returns>
	internal char[] ReadCharArrayAt(long offset, int charsToRead)
	{
		return (char[]) Read(offset, charsToRead, FileDataType.FileDataTypeChars);	
	}

	/// <summary>
	/// Read characters
	/// </summary>
	/// <param name="charsToRead"></param>
	/// <returns></returns>
	internal char[] ReadCharArray(int charsToRead)
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadCharArrayAt(-1, charsToRead);	
	}

	#endregion READ CHAR

	#region READ INT16

	/// <summary>
	/// Read Int16
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal Int16 ReadInt16At(long offset)
	{
		return (short) Read(offset, 0, FileDataType.FileDataTypeInt16);
	}

	/// <summary>
	/// Read Int16
	/// </summary>
	/// <returns></returns>
	internal Int16 ReadInt16()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadInt16At(-1);
	}

	#endregion READ INT16

	#region READ INT32

	/// <summary>
	/// Read Int32
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal Int32 ReadInt32At(long offset)
	{
		return (int) Read(offset, 0, FileDataType.FileDataTypeInt32);
	}

	/// <summary>
	/// Read Int32
	/// </summary>
	/// <returns></returns>
	internal Int32 ReadInt32()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadInt32At(-1);
	}

	#endregion READ INT32

	#region READ INT64

	/// <summary>
	/// Read Int64
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal Int64 ReadInt64At(long offset)
	{
		return (long) Read(offset, 0, FileDataType.FileDataTypeInt64);
	}

	/// <summary>
	/// Read Int64
	/// </summary>
	/// <returns></returns>
	internal Int64 ReadInt64()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadInt64At(-1);
	}

	#endregion READ INT64

	#region READ BOOL
	
	/// <summary>
	/// Read bool
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal bool ReadBooleanAt(long offset)
	{
		return (bool) Read(offset, 0, FileDataType.FileDataTypeBoolean);
	}

	/// <summary>
	/// Read bool
	/// </summary>
	/// <returns></returns>
	internal bool ReadBoolean()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadBooleanAt(-1);
	}

	#endregion READ BOOL

	#region READ SINGLE

	/// <summary>
	/// Read Single
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal Single ReadSingleAt(long offset)
	{
		return (float) Read(offset, 0, FileDataType.FileDataTypeSingle);
	}

	/// <summary>
	/// Read Single
	/// </summary>
	/// <returns></returns>
	internal Single ReadSingle()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadSingleAt(-1);
	}

	#endregion READ SINGLE

	#region READ DOUBLE
	
	/// <summary>
	/// Read double
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal double ReadDoubleAt(long offset)
	{
		return (double) Read(offset, 0, FileDataType.FileDataTypeDouble);
	}

	/// <summary>
	/// Read double
	/// </summary>
	/// <returns></returns>
	internal double ReadDouble()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadDoubleAt(-1);
	}

	#endregion

	#region READ BYTE		

	/// <summary>
	/// Read 1 byte
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal byte ReadByteAt(long offset)
	{
		return (byte)Read(offset, 0, FileDataType.FileDataTypeByte);
	}

	/// <summary>
	/// Read 1 byte
	/// </summary>
	/// <returns></returns>
	internal byte ReadByte()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class
		return ReadByteAt(-1);
	}

	#endregion READ BYTE

	#region READ CHAR

	/// <summary>
	/// Read 1 char
	/// </summary>
	/// <param name="offset"></param>
	/// <returns></returns>
	internal char ReadCharAt(long offset)
	{
		return (char)Read(offset, 0, FileDataType.FileDataTypeChar);
	}

	/// <summary>
	/// Read 1 char
	/// </summary>
	/// <returns></returns>
	internal char ReadChar()
	{
		// offset = -1 indicates to read from current position
		// representation of default value by this class			
		return ReadCharAt(-1);
	}
	#endregion READ CHAR

	/// <summary>
	/// Read from file. Don't use directly. Use specific read functions
	/// </summary>
	/// <param name="offset">Offset to begin read from; a negative offset reads from the current position</param>
	/// <param name="bytesToRead">Number of bytes or chars to read. Only used for byte and char arrays</param>
	/// <param name="readDataType">See FileDataType enum</param>
	/// <returns></returns>
	private object Read(long offset, int bytesToRead, FileDataType readDataType)
	{
		if (fileBinaryReader == null)
		{
			throw new Exception(Strings.BinaryReaderNotInitialized);
		}

		// we are not checking if it is 0, because 0 is a valid offset. if 0 entered then read from first byte in file
		if(offset >= 0) 
		{
			fileBinaryReader.BaseStream.Seek(offset, SeekOrigin.Begin);
		}			

		// return type depends on readDataType
		object retVal = new object();

		// select datatype, and read and passthe value to return
		switch(readDataType)
		{				
			case FileDataType.FileDataTypeBoolean:
				retVal = fileBinaryReader.ReadBoolean();
				break;
			case FileDataType.FileDataTypeInt32:
				retVal = fileBinaryReader.ReadInt32();
				break;
			case FileDataType.FileDataTypeInt64:
				retVal = fileBinaryReader.ReadInt64();
				break;
			case FileDataType.FileDataTypeInt16:
				retVal = fileBinaryReader.ReadInt16();
				break;
			case FileDataType.FileDataTypeSingle:
				retVal = fileBinaryReader.ReadSingle();
				break;
			case FileDataType.FileDataTypeDouble:
				retVal = fileBinaryReader.ReadDouble();
				break;
			case FileDataType.FileDataTypeByte:
				retVal = fileBinaryReader.ReadByte();
				break;
			case FileDataType.FileDataTypeChar:
				retVal = fileBinaryReader.ReadChar();
				break;
			case FileDataType.FileDataTypeBytes:
				// ReadBytes may return fewer bytes than asked near end of file; ReadChars
				// likewise, counted in characters, not bytes.
				retVal = fileBinaryReader.ReadBytes(bytesToRead);					
				break;
			case FileDataType.FileDataTypeChars:
				retVal = fileBinaryReader.ReadChars(bytesToRead);					
				break;
		}

		return retVal;
	}

	/// <summary>
	/// Check if end of file reached
	/// </summary>
	/// <returns></returns>
	internal bool IsBinaryAtEnd()
	{
		// PeekChar decodes a character, so it can throw on bytes that are not valid in the
		// reader's encoding, and it needs a seekable stream.
		return (fileBinaryReader.PeekChar() == -1)? true : false;
	}

	/// <summary>
	/// Returns the current position in file. This function can be used for binary file
	/// to check for the offset of next or previous character in file
	/// </summary>
	internal long GetBinaryPosition()
	{
		return fileBinaryReader.BaseStream.Position;
	}

	/// <summary>
	/// Write INT16
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteInt16At(long offset, Int16 value)
	{			
		Write(offset, value, FileDataType.FileDataTypeInt16);
	}

	/// <summary>
	/// Write INT32
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteInt32At(long offset, Int32 value)
	{			
		Write(offset, value, FileDataType.FileDataTypeInt32);
	}

	/// <summary>
	/// Write INT64
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteInt64At(long offset, Int64 value)
	{			
		Write(offset, value, FileDataType.FileDataTypeInt64);
	}

	/// <summary>
	/// Write Boolean
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteBooleanAt(long offset, bool value)
	{
		Write(offset, value, FileDataType.FileDataTypeBoolean);
	}

	/// <summary>
	/// Write Byte
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteByteAt(long offset, byte value)
	{
		Write(offset, value, FileDataType.FileDataTypeByte);
	}

	/// <summary>
	/// Write Bytes
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteByteArrayAt(long offset, byte[] value)
	{
		Write(offset, value, FileDataType.FileDataTypeBytes);
	}

	/// <summary>
	/// Write Char
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteCharAt(long offset, char value)
	{
		Write(offset, value, FileDataType.FileDataTypeChar);
	}

	/// <summary>
	/// Write Chars
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteCharArrayAt(long offset, char[] value)
	{
		Write(offset, value, FileDataType.FileDataTypeChars);	
	}

	/// <summary>
	/// Write Double
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteDoubleAt(long offset, double value)
	{
		Write(offset, value, FileDataType.FileDataTypeDouble);		
	}

	/// <summary>
	/// Write Single
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	internal void WriteSingleAt(long offset, Single value)
	{
		Write(offset, value, FileDataType.FileDataTypeSingle);
	}

	/// <summary>
	/// Write to file using binary writer. Don't use directly. Use specific Write funcs.
	/// </summary>
	/// <param name="offset"></param>
	/// <param name="value"></param>
	/// <param name="writeDataType"></param>
	private void Write(long offset, object value, FileDataType writeDataType)
	{
		// check for invalid offset
		if(offset < 0)
		{
			throw new ArgumentOutOfRangeException();
		}		
		if (fileBinaryWriter == null)
		{
			throw new Exception(Strings.BinaryWriterNotInitialized);
		}			
		fileBinaryWriter.BaseStream.Seek(offset, SeekOrigin.Begin);

		switch(writeDataType)
		{				
			case FileDataType.FileDataTypeInt16:
				fileBinaryWriter.Write((Int16) value);
				break;
			case FileDataType.FileDataTypeInt32:
				fileBinaryWriter.Write((Int32) value);
				break;
			case FileDataType.FileDataTypeInt64:
				fileBinaryWriter.Write((Int64) value);
				break;
			case FileDataType.FileDataTypeBoolean:
				fileBinaryWriter.Write((bool) value);
				break;			
			case FileDataType.FileDataTypeByte:
				fileBinaryWriter.Write((byte) value);
				break;
			case FileDataType.FileDataTypeBytes:
				fileBinaryWriter.Write((byte[]) value);
				break;
			case FileDataType.FileDataTypeChar:
				fileBinaryWriter.Write((char) value);
				break;
			case FileDataType.FileDataTypeChars:
				fileBinaryWriter.Write((char[]) value);
				break;
			case FileDataType.FileDataTypeDouble:
				fileBinaryWriter.Write((double) value);
				break;
			case FileDataType.FileDataTypeSingle:
				fileBinaryWriter.Write((float) value);
				break;
		}

		//commit
		fileBinaryWriter.Flush();
	}		
	
	/// <summary>
	/// Positions the file to the first character in the file
	/// </summary>
	internal long SeekBinaryStart()
	{
		if (fileBinaryReader == null)
		{
			throw new Exception(Strings.BinaryReaderNotInitialized);
		}

		return fileBinaryReader.BaseStream.Seek(0, SeekOrigin.Begin);
	}

	/// <summary>
	/// Positions the file to the last character in the file
	/// </summary>
	internal long SeekBinaryEnd()
	{
		if (fileBinaryReader == null)
		{
			throw new Exception(Strings.BinaryReaderNotInitialized);
		}

		return fileBinaryReader.BaseStream.Seek(0, SeekOrigin.End);
	}

	/// <summary>
	/// Positions the current position within file to the specified byte off set. Only for readers associated with filestreams
	/// </summary>
	/// <param name="offset"></param>
	internal long SeekBinary(long offset)
	{
		// check for invalid offset
		if(offset < 0)
		{
			throw new ArgumentOutOfRangeException();
		}

		if (fileBinaryReader == null)
		{
			throw new Exception(Strings.BinaryReaderNotInitialized);
		}

		return fileBinaryReader.BaseStream.Seek(offset, SeekOrigin.Begin);
	}


	/// <summary>
	/// StreamReader
	/// Positions the file to the first character in the file
	/// </summary>
	internal long SeekTextStart()
	{
		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		return fileStreamReader.BaseStream.Seek(0, SeekOrigin.Begin);
	}

	/// <summary>
	/// StreamReader
	/// Positions the file to the last character in the file
	/// </summary>
	internal long SeekTextEnd()
	{
		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		return fileStreamReader.BaseStream.Seek(0, SeekOrigin.End);
	}

	/// <summary>
	/// StreamReader
	/// Positions the current position within file to the specified byte off set. Only for readers associated with filestreams
	/// </summary>
	/// <param name="offset"></param>
	internal long SeekText(long offset)
	{
		// check for invalid offset
		if(offset < 0)
		{
			throw new ArgumentOutOfRangeException();
		}

		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		return fileStreamReader.BaseStream.Seek(offset, SeekOrigin.Begin);
	}

	/// <summary>
	/// StreamReader
	/// Returns true if there are more characters to read, false if pos is at eof
	/// </summary>
	/// <returns></returns>
	internal bool CanReadText()
	{
		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		// Peek returns -1 at end of stream; any character, including a line break, counts as
		// readable.
		return fileStreamReader.Peek() > -1;
	}

	/// <summary>
	/// StreamReader
	/// Read the first line of the file, setting the read position for next line.
	/// </summary>
	/// <returns></returns>
	internal string ReadFirstLine()
	{
		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		// Seeking the base stream does not clear StreamReader's buffer, so the buffer is
		// discarded after the seek.
		fileStreamReader.BaseStream.Seek(0, SeekOrigin.Begin);
		fileStreamReader.DiscardBufferedData();

		return fileStreamReader.ReadLine();
	}

	/// <summary>
	/// StreamReader
	/// Read a single line, entire line is returned, setting the read position for next line.
	/// </summary>
	/// <returns></returns>
	internal string ReadTextLine()
	{
		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		return fileStreamReader.ReadLine();
	}

	/// <summary>
	/// StreamReader
	/// Positions the current position within file to the end of the file
	/// </summary>
	internal long GetTextEndPosition()
	{
		if (fileStreamReader == null)
		{
			throw new Exception(Strings.StreamReaderNotInitialized);
		}

		return fileStreamReader.BaseStream.Seek(0, SeekOrigin.End);
	}

	/// <summary>
	/// StreamWriter
	/// Write an empty line by setting writing position to end of stream
	/// </summary>
	/// <returns></returns>
	internal void AppendNewLine()
	{
		if (fileStreamWriter == null)
		{
			throw new Exception(Strings.StreamWriterNotInitialized);
		}
		// Every append goes to the current end of file whatever position other readers left, so
		// lines are never written in the middle.
		fileStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
		fileStreamWriter.WriteLine();
		fileStreamWriter.Flush();
	}

	/// <summary>
	/// StreamWriter
	/// Append a single line followed by the EOL char at the end of the stream
	/// </summary>
	/// <returns></returns>
	internal void AppendTextLine(string line)
	{
		if (fileStreamWriter == null)
		{
			throw new Exception(Strings.StreamWriterNotInitialized);
		}
		fileStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
		fileStreamWriter.WriteLine(line);
		fileStreamWriter.Flush();
	}

	/// <summary>
	/// StreamWriter
	/// Append a single line of bytes sans EOL char at the end of the stream
	/// </summary>
	/// <returns></returns>
	internal void AppendBytes(byte[] line)
	{
		if (fileStreamWriter == null)
		{
			throw new Exception(Strings.StreamWriterNotInitialized);
		}
		fileStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
		// The bytes bypass the StreamWriter, so this relies on the writer having nothing buffered;
		// every writer method here flushes right after writing.
		fileStreamWriter.BaseStream.Write(line, 0, line.Length);
		fileStreamWriter.Flush();
	}

	/// <summary>
	/// StreamWriter
	/// Append a single line of bytes including the EOL char at the end of the stream
	/// </summary>
	/// <returns></returns>
	internal void AppendBytesLine(byte[] line)
	{
		if (fileStreamWriter == null)
		{
			throw new Exception(Strings.StreamWriterNotInitialized);
		}
		fileStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
		fileStreamWriter.BaseStream.Write(line, 0, line.Length);
		fileStreamWriter.WriteLine();
		fileStreamWriter.Flush();
	}

	#endregion FILE METHODS

	#region PROPERTIES

	internal string FilePath
	{
		get { return filePath; } 
		set { filePath = value; }
	}

	/// <summary>
	/// The autoCreateReaders flag: true makes OpenFile build all readers and writers that fit the
	/// access mode.
	/// </summary>
	internal bool AutoCreateReaders
	{
		get { return autoCreateReaders; }
		set { autoCreateReaders = value; }
	}

	#endregion PROPERTIES

	#region INTERNAL FILE FUNCTIONALITY

	/// <summary>
	/// Assockiate stream reader with filestream
	/// </summary>
	internal void CreateTextReader()
	{
		fileStreamReader = new StreamReader(fileStream);
	}

	/// <summary>
	/// Associate binary reader with filestream
	/// </summary>
	internal void CreateBinaryReader()
	{
		fileBinaryReader = new BinaryReader(fileStream);
	}

	/// <summary>
	/// Associate stream writer with filestream
	/// </summary>
	internal void CreateTextWriter()
	{
		if (encoding != null)
		{
			fileStreamWriter = new StreamWriter(fileStream, encoding);
		}
		else
		{
			fileStreamWriter = new StreamWriter(fileStream);
		}
	}

	/// <summary>
	/// Associate binary writer with filestream
	/// </summary>
	internal void CreateBinaryWriter()
	{
		fileBinaryWriter = new BinaryWriter(fileStream);
	}
	
	/// <summary>
	/// Closes stream reader and sets the pointer to null
	/// </summary>
	internal void CloseTextReader()
	{
		if (fileStreamReader != null)
		{
			fileStreamReader.Close();
			fileStreamReader = null;
		}
	}

	/// <summary>
	/// Closes binary reader and sets the pointer to null
	/// </summary>
	internal void CloseBinaryReader()
	{
		if (fileBinaryReader != null)
		{
			fileBinaryReader.Close();
			fileBinaryReader = null;
		}
	}

	/// <summary>
	/// Closes stream writer and sets the pointer to null
	/// </summary>
	internal void CloseTextWriter()
	{
		if (fileStreamWriter != null)
		{
			fileStreamWriter.Close();
			fileStreamWriter = null;
		}
	}

	/// <summary>
	/// Closes binary writer and sets the pointer to null
	/// </summary>
	internal void CloseBinaryWriter()
	{
		if (fileBinaryWriter != null)
		{
			fileBinaryWriter.Close();
			fileBinaryWriter = null;
		}
	}

	/// <summary>
	/// Closes file and sets the pointer to null
	/// </summary>
	internal void CloseAll()
	{
		// Readers and writers go first because closing any of them also closes the shared
		// FileStream; the final Close then only clears the field.
		CloseTextWriter();
		CloseBinaryWriter();
		CloseTextReader();
		CloseBinaryReader();
		if (fileStream != null)
		{
			fileStream.Close();
			fileStream = null;
		}
			return;
	}

	#endregion INTERNAL FILE FUNCTIONALITY
}
