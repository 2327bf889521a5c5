/*
 * Passes paths straight to System.IO's file calls and logs each file creation through a logger
 * that must not be null.
 */
using System;
using System.IO;
using Braretia.Driver.Helper.Logger;

namespace Braretia.Driver.Helper.FileWrapper
{
    public class FileService
    {
        private readonly ILogger _logger;

        public FileService(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _logger = logger;
        }

        public bool IsFileExist(string path)
        {
            return File.Exists(path);
        }

        public void CreateFile(string path)
        {
            // Disposing the returned stream at once closes the handle, so the new empty file can
            // be opened again straight after.
            File.Create(path).Dispose();
            _logger.Debug("File {0} is created", path);
        }

        public bool IsFileEmpty(string path)
        {
            // Throws for a missing file, so check IsFileExist first.
            return new FileInfo(path).Length == 0;
        }

        public string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteFile(string path, string content)
        {
            File.WriteAllText(path, content);
        }
    }
}
