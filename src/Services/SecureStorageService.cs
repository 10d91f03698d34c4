/*
 * Stores strings in one of two places. By default they go to the platform secure storage, keyed by
 * name. With isFile true they are written as plain files in the app data directory, named by the
 * key.
 */
using System.IO;
using Microsoft.Maui.Storage;

namespace DralaNor.Services
{
	public class SecureStorageService
	{
	    public bool HasKey(string key, bool isFile=false)
		{
			if (isFile)
			{
				return File.Exists(PathToFile(key));
			} else
			{
                // A secure-storage key counts as present when reading it gives a non-null value.
                var result = GetValue(key);
                return result != null;
            }
		}

		public string GetValue(string key, bool isFile=false)
		{
            if (isFile)
            {
                // Throws when the file does not exist, so callers check HasKey with isFile first.
                return File.ReadAllText(PathToFile(key));
            }
            else
            {
                // Blocks the calling thread until the async read finishes.
                var result = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
                return result;
            }
		}

		public void SetValue(string key, string value, bool isFile=false)
		{
			if (isFile)
			{
				File.WriteAllText(PathToFile(key), value);
			}
			else
			{
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
		}

		public void DeleteKey(string key) 
		{
            // Removes only secure-storage entries; files written with isFile stay.
            SecureStorage.Remove(key);
        }

        private string PathToFile(string filename)
        {
            return Path.Combine(FileSystem.Current.AppDataDirectory, filename);
        }
    }
}
