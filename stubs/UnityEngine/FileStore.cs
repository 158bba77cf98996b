// Part of the engine stand-in: the string table behind PlayerPrefs and the JCloud stand-in, kept in
// a file of its own in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Strings by key, read from the named file in the data folder on first use and written back on
	/// Save; a fresh engine (Engine.Reset) reads its own data folder again.
	/// </summary>
	internal sealed class FileStore
	{
		readonly string mFileName;
		Dictionary<string, string> mValues;

		public FileStore(string fileName)
		{
			mFileName = fileName;
			Engine.Resetting += () => mValues = null;
		}

		string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, mFileName); }
		}

		public Dictionary<string, string> Values
		{
			get
			{
				if (mValues == null)
				{
					mValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return mValues;
			}
		}

		/// <summary>Writes the table to its file, if it has been read.</summary>
		public void Save()
		{
			if (mValues != null)
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(mValues));
			}
		}
	}
}
