/*
 * Stores and reads single strings as files under a root folder, inside a subfolder named by the
 * pepper value, so SetPepper moves every later save, delete and load to a different folder.
 * SaveData writes the string with a length prefix through BinaryWriter, and TryLoadData reads it
 * back with the matching ReadString, so only files written by SaveData load correctly.
 */
using System.IO;
using System.Text;
using System;

namespace Moonfrost.SaveSystem
{
    public class FileSaveHandler
    {
        private string _rootSaveFolder;
        private string _pepper;
        private DateTime _lastFileReadTime;

        public DateTime LastFileReadTime => _lastFileReadTime;

        public FileSaveHandler(string rootSaveFolder, string pepper)
        {
            _rootSaveFolder = rootSaveFolder;
            _pepper = pepper;
        }
        
        public void SetPepper(string pepper)
        {
            _pepper = pepper;
        }
        
        public void SaveData(string fileName, string data)
        {
            // The folder is created on first save; DeleteData and TryLoadData never create it and
            // simply find no file.
            var path = _rootSaveFolder + "/" + _pepper;
            var fullPath = path + "/" + fileName;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // FileMode.Create overwrites an existing file, so each save replaces the previous
            // content.
            using (var fileStream = File.Open(fullPath, FileMode.Create))
            {
                using (var writer = new BinaryWriter(fileStream, Encoding.UTF8, false))
                {
                    writer.Write(data);
                }
            }
        }
        
        public void DeleteData(string fileName)
        {
            var fullPath = _rootSaveFolder + "/" + _pepper + "/" + fileName;
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }
        
        public bool TryLoadData(string fileName, out string data)
        {
            var fullPath = _rootSaveFolder + "/" + _pepper + "/" + fileName;
            if (File.Exists(fullPath))
            {
                // Recorded before the file is opened and only when it exists, so a failed load
                // keeps the previous value.
                _lastFileReadTime = File.GetLastWriteTime(fullPath);
                using (var fileStream = File.Open(fullPath, FileMode.Open))
                {
                    using (var reader = new BinaryReader(fileStream, Encoding.UTF8, false))
                    {
                        data = reader.ReadString();
                        return true;
                    }
                }
            }

            data = null;
            return false;
        }
    }
}
