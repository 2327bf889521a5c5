/*
 * Keeps the access token current by polling: each alarm of the refresh timer reads the saved token
 * and, if it has a refresh token, asks the auth service for a new one. Every token the auth
 * service returns goes first to the caller's callback and then to the file controller, which saves
 * it. The constructor only wires these handlers; Start and Stop control the timer, and Dispose
 * removes the handlers.
 */
using System;
using Crestron.SimplSharp;
using Braretia.Driver.Helper.FileWrapper;
using Braretia.Driver.Helper.Logger;
using Braretia.Driver.Helper.Timer;

namespace Braretia.Driver.Cloud.Implementation
{
    public class TokenService
    {
        private RefreshTimer _timer;
        private FileService _fileService;
        private ILogger _logger;
        private IAuthRequestService _authService;
        private Action<Token> _updateToken;
        private RepoTokenController _controller;

        public TokenService(int pollinTimeInMin, string pathToFile, IAuthRequestService authService, Action<Token> updateToken, int expireRefreshTime, ILogger logger)
        {
            // The minute value is multiplied by 60, so 5 becomes 300.
            _timer = new RefreshTimer(pollinTimeInMin * 60);
            _updateToken = updateToken;
            if(authService == null)
            {
                throw new ArgumentNullException("authService");
            }
            _authService = authService;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _logger = logger;
            _fileService = new FileService(logger);
            _controller = new RepoTokenController(pathToFile, expireRefreshTime, _fileService, _logger);
            Init();
        }

        public void Start()
        {
            _timer.Start();
            _logger.Information("Polling Token started");
        }

        public void Stop()
        {
            _timer.Stop();
            _logger.Information("Polling Token stopped");
        }

        /// <summary>
        /// Removes the same delegates Init added; it does not stop the timer.
        /// </summary>
        public void Dispose()
        {
            _timer.TimerAlarm -= RefreshToken;
            _authService.UpdateToken -= _updateToken;
            _authService.UpdateToken -= _controller.WriteToken;
            _logger.Information("Polling Token Dispose");
        }

        /// <summary>
        /// The result arrives later through UpdateToken, which also saves it.
        /// </summary>
        public void GetToken(string code)
        {
            _authService.GetToken(code);
        }

        /// <summary>
        /// Reads from the file rather than memory, so a token saved by an earlier run is used.
        /// </summary>
        private void RefreshToken()
        {
            var token = _controller.ReadToken();

            if (token == null)
            {
                _logger.Debug("Token does not exist");
                return;
            }

            // Matches the placeholder written for a new file, so polling does nothing until a
            // first token is saved.
            if (token.RefreshToken == "")
            {
                _logger.Debug("Refresh Token does not exist");
                return;
            }
            
               _authService.RefreshToken(token.RefreshToken);
            
        }

        private void Init()
        {
            _timer.TimerAlarm += RefreshToken;
            // Subscription order sets call order: the callback sees a new token before it is
            // written to the file.
            _authService.UpdateToken += _updateToken;
            _authService.UpdateToken += _controller.WriteToken;
            _logger.Information("Token service is init");
        }
    }
}
