/*
 * Persists a Token as JSON in one file through the file service. The constructor makes sure the
 * file exists and, if empty, holds a placeholder token whose strings are empty and whose expiry is
 * one day in the past. Writes keep the stored refresh token when the new token carries none, and
 * reads return null instead of throwing.
 */
using System;
using Braretia.Driver.Helper.FileWrapper;
using Braretia.Driver.Helper.Logger;
using Newtonsoft.Json;

namespace Braretia.Driver.Cloud.Implementation
{
    internal class RepoTokenController
    {
        private readonly ILogger _logger;
        private readonly string _pathToFile;
        private readonly int _expireRefreshTime;
        private readonly FileService _fileService;

        public RepoTokenController(string pathToFile, int expireRefreshTime, FileService fileService, ILogger logger)
        {
            _pathToFile = pathToFile;
            _expireRefreshTime = expireRefreshTime;
            if (fileService == null)
            {
                throw new ArgumentNullException("fileService");
            }
            _fileService = fileService;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _logger = logger;
            Init();
        }

        /// <summary>
        /// Any read or parse error is logged and turned into null, so callers must check for null.
        /// </summary>
        public Token ReadToken()
        {
            try
            {
                return Read();
            }
            catch (Exception e)
            {
                _logger.Debug("Error with reading token from the file: {0}", e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Used as an UpdateToken handler; on error the message is logged and nothing is written.
        /// </summary>
        public void WriteToken(Token token)
        {
            try
            {
                // A reply without a refresh token would otherwise erase the stored one; copying it
                // from the file keeps later refreshes possible.
                if(token.RefreshToken == null || token.RefreshToken == "")
                {
                    _logger.Debug("TOKEN NULL");
                    token.RefreshToken = Read().RefreshToken;
                }
                
                Write(token);
            }
            catch (Exception e)
            {
                
                _logger.Debug("Error with writing token from the file: {0}", e.Message);
            }
        }

        /// <summary>
        /// Runs from the constructor, so the file exists before any read.
        /// </summary>
        private void Init()
        {
            if (!_fileService.IsFileExist(_pathToFile))
            {
                _logger.Debug("File with name: {0} does not exist", _pathToFile);
                _fileService.CreateFile(_pathToFile);
            }
            if (_fileService.IsFileEmpty(_pathToFile))
            {
                _logger.Debug("File with name: {0} is empty", _pathToFile);
                // The empty refresh token makes TokenService skip refreshing until a real token is
                // saved.
                var token = new Token(){RefreshToken = "", AccessToken = "", ExpiredDate = DateTime.Now.AddDays(-1)};
                WriteToken(token);
            }
        }

        /// <summary>
        /// Logs and rethrows so ReadToken and WriteToken decide how to recover.
        /// </summary>
        private Token Read()
        {
            try
            {
                string jsonString = _fileService.ReadFile(_pathToFile);
                return JsonConvert.DeserializeObject<Token>(jsonString);
            }
            catch (Exception e)
            {
                _logger.Debug("Error with reading Token from file: {0}", e.Message);
                throw e;
            }
        }

        private void Write(Token token)
        {
            try
            {
                var jsonString = JsonConvert.SerializeObject(token);
                _logger.Debug("Save Json file: {0}", _pathToFile);
                _fileService.WriteFile(_pathToFile, jsonString);
            }
            catch (Exception e)
            {
                _logger.Error("Error with saving token file: {0}", e.Message);
                throw e;
            }
        }
    }
}
