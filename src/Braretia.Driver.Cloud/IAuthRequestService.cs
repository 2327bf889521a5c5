/*
 * Requests or refreshes tokens and exposes an UpdateToken event that carries a Token.
 */
using System;

namespace Braretia.Driver.Cloud
{
    public interface IAuthRequestService
    {
        void GetToken(string code);

        void RefreshToken(string refreshToken);

        event Action<Token> UpdateToken;
    }
}
