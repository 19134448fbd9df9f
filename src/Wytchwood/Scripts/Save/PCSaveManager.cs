/*
 * Stores save data as plain text files on disk. The game directory under persistentDataPath is
 * created on each lookup, and the save list is every file in it matching SaveFileName, then
 * anything, then SaveFileExtension. Reads, writes and deletes run synchronously and call their
 * callback before returning. Read and write failures are logged and reported as null text or a
 * false result rather than thrown.
 */
using System;
using System.IO;
using UnityEngine;

namespace Wytchwood
{
    // Saves to files under Application.persistentDataPath/Wytchwood (SaveGame{slot}.sav)
    public class PCSaveManager : SaveManager
    {
        protected override string GetPlatformGameDirectory()
        {
            string path = Path.Combine(Application.persistentDataPath, DirectoryName);
            // CreateDirectory does nothing when the folder already exists. Calling it on every
            // lookup means GetFiles has a folder to search even on a first run.
            Directory.CreateDirectory(path);
            return path;
        }

        protected override FileInfo[] CreateSaveFileList()
        {
            // The wildcard matches the slot number between name and extension. With SaveGame and
            // .sav, it lists both SaveGame0.sav and SaveGame12.sav.
            return new DirectoryInfo(GetPlatformGameDirectory()).GetFiles(SaveFileName + "*" + SaveFileExtension);
        }

        public override bool DoesFileExist(string path)
        {
            return File.Exists(path);
        }

        public override void ReadFileData(string filePath, OnReadCompleteCallback cb = null)
        {
            string json = GetFileDataJson(filePath);
            // On a failed read, _dataString is set to an empty string while the callback still
            // receives null, so the callback can tell that the read failed.
            _dataString = json ?? string.Empty;
            if (cb != null)
            {
                cb(json, filePath);
            }
        }

        public override string GetFileDataJson(string filePath)
        {
            try
            {
                return File.ReadAllText(filePath);
            }
            catch (Exception e)
            {
                Debug.LogError("Could not read file: " + filePath + " (" + e.Message + ")");
                return null;
            }
        }

        public override void WriteFileData(string filePath, string jsonData, OnWriteCompleteCallback cb = null, bool preferences = false)
        {
            bool result = true;
            try
            {
                // Creates the target folder first, so a path inside a folder that does not yet
                // exist can still be written.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError("Could not write file: " + filePath + " (" + e.Message + ")");
                result = false;
            }
            if (cb != null)
            {
                cb(result, filePath);
            }
        }

        public override void DeleteFileData(string filePath, OnDeleteCompleteCallback cb = null)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            if (cb != null)
            {
                // Reports success even when there was no file to delete.
                cb(true, filePath);
            }
        }
    }
}
