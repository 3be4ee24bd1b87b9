using System;
using System.IO;

namespace SipGsmServiceLib.Activation.Classes
{
	/// <summary>
	/// A file's content and attributes, passed between the manager and the service.
	/// </summary>
	[Serializable]
	public class CFileData
	{
		public byte[] Bytes;
		public string Name = "";
		public long Size;
		public DateTime LastWrite;
	}

	public static class FileOperator
	{
		public static CFileData GetFileFromPath(string path)
		{
			FileInfo info = new FileInfo(path);
			CFileData fd = new CFileData();
			fd.Bytes = File.ReadAllBytes(path);
			fd.Name = info.Name;
			// Size comes from the bytes read, so it always matches Bytes.
			fd.Size = fd.Bytes.Length;
			fd.LastWrite = info.LastWriteTime;
			return fd;
		}

		public static void PutFileToPath(string path, CFileData fd)
		{
			File.WriteAllBytes(path, fd.Bytes);
			// This must follow the write, because writing the file sets its last-write time to
			// now.
			File.SetLastWriteTime(path, fd.LastWrite);
		}
	}
}
