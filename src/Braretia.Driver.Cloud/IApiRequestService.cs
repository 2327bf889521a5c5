/*
 * Contract for accepting new tokens and for reading or updating device state, for one device or
 * all.
 */
namespace Braretia.Driver.Cloud
{
    public interface IApiRequestService
    {
        void UpdateToken(Token token);

        void UpdateDeviceState(string id, string body);

        void GetDeviceState(string id);

        void GetDevicesStates();
    }
}
