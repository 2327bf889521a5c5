/*
 * Runs end-to-end tests of Gateway and NestDriverService against a CloudStub on a loopback port.
 * The constructor deletes the nest_*.json files in the working folder, starts the stub and points
 * CLOUD_STUB_URL at it, and Dispose stops it. Thermostat states reach the tests through callbacks
 * and are added to a locked list. Helpers read names, latest states and token fields from that
 * list and from the token file, and WaitUntil polls a condition until a deadline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Braretia.Driver.Cloud;
using Braretia.Driver.Helper.Logger;
using Braretia.Driver.Nest;
using Braretia.Driver.Nest.Simpl;
using NestCloud;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Braretia.Driver.Tests
{
    // The driver keeps its files in the working folder and the Crestron stand-in reads CLOUD_STUB_URL:
    // these tests run one at a time, each against a cloud stand-in of its own.
    [Collection("driver")]
    public class DriverTests : IDisposable
    {
        private const string TokenFile = "nest_token.json";
        private readonly CloudStub _cloud;
        private readonly string _code;
        /// <summary>
        /// Callbacks add to this list on other threads, so every access locks the list itself.
        /// </summary>
        private readonly List<JObject> _updates = new List<JObject>();

        public DriverTests()
        {
            // These deletions remove the token and license files from earlier tests, so each test
            // starts with neither.
            foreach (var file in Directory.GetFiles(".", "nest_*.json"))
            {
                File.Delete(file);
            }
            // Port 0 makes the system pick a free port, and the listener is stopped again so the
            // stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _cloud = new CloudStub(port, "client", "secret", "project");
            // The stub's code is the one that gets a token; the tests also send a wrong one.
            _code = _cloud.Code;
            _cloud.Start();
            Environment.SetEnvironmentVariable("CLOUD_STUB_URL", "http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            _cloud.Stop();
        }

        [Fact]
        public void TheRightCodeSavesTheTokenAndTheThermostatsAreFound()
        {
            var gateway = StartGateway();
            gateway.SetCode("wrong");
            // After 17 seconds with the wrong code, no state has arrived. The token file must
            // exist, since it is read here, but it holds no access token.
            Thread.Sleep(17000);
            Assert.Empty(Updates());
            Assert.DoesNotContain("access_token\":\"", File.ReadAllText(TokenFile));

            gateway.SetCode(_code);
            // The deadline is 25 seconds because the gateway starts with delays; two distinct
            // names mean both thermostats have reported.
            Assert.True(WaitUntil(() => Names().Count == 2, 25));
            Assert.Equal(new[] { "Hall", "Office" }, Names());
            Assert.NotEmpty(Token().RefreshToken);
        }

        [Fact]
        public void ARestartRefreshesTheTokenAndKeepsTheStoredRefreshToken()
        {
            // One service stores the token, and a second, separate service then starts from that
            // file.
            NewService().GetToken(_code);
            Assert.True(WaitUntil(() => File.Exists(TokenFile) && Token() != null && Token().AccessToken != "", 5));
            var first = Token();

            NewService().StartToken();
            // A new access token shows a refresh happened, while the refresh token read from the
            // file stays the same.
            Assert.True(WaitUntil(() => Token().AccessToken != first.AccessToken, 5));
            Assert.Equal(first.RefreshToken, Token().RefreshToken);
        }

        [Fact]
        public void EachThermostatsStateGoesToSimplInItsOwnScale()
        {
            StartGateway().SetCode(_code);
            Assert.True(WaitUntil(() => Names().Count == 2, 25));

            var hall = Last("Hall");
            // Hall is in Celsius and every value is scaled by 100, so 2050 stands for 20.50
            // degrees.
            Assert.Equal(new[] { 1, 1, 4500, 2050, 2100, 0 }, Values(hall, "isOnline", "isCelsius", "humidity", "temperature", "heatHoldTemp", "coolHoldTemp"));
            Assert.Equal("HEAT", (string)hall["hvacMode"]);
            var office = Last("Office");
            // Office reports in Fahrenheit times 100: 7160 stands for 71.60 °F, and 7520 for 75.20
            // °F, which is 24 °C.
            Assert.Equal(new[] { 0, 7160, 6620, 7520 }, Values(office, "isCelsius", "temperature", "heatHoldTemp", "coolHoldTemp"));
            Assert.Equal("HEATCOOL", (string)office["hvacMode"]);
        }

        [Fact]
        public void ACommandChangesTheThermostatAndComesBackAndABadOneSendsNothing()
        {
            var gateway = StartGateway();
            gateway.SetCode(_code);
            Assert.True(WaitUntil(() => Names().Count == 2, 25));

            // Only the last of these four commands reaches the cloud, as the count of 1 below
            // shows.
            gateway.SendCommand("not json");
            gateway.SendCommand("{\"id\":\"Garage\",\"type\":\"heatHoldTemp\",\"value\":68.0}");
            gateway.SendCommand("{\"id\":\"Office\",\"type\":\"fanTimer\",\"value\":1}");
            gateway.SendCommand("{\"id\":\"Office\",\"type\":\"heatHoldTemp\",\"value\":68.0}");

            // A reading of 6800 means the cloud took 68.0 °F and sent it back in the next state.
            Assert.True(WaitUntil(() => Values(Last("Office"), "heatHoldTemp")[0] == 6800, 5));
            var setpoint = _cloud.Device("thermostat-office")["traits"]["sdm.devices.traits.ThermostatTemperatureSetpoint"];
            // 68 °F converts to (68 − 32) × 5 / 9 = 20 °C, and the cool setpoint stays at 24 °C.
            Assert.Equal(20, (double)setpoint["heatCelsius"], 3);
            Assert.Equal(24, (double)setpoint["coolCelsius"], 3);
            Assert.Equal(1, _cloud.Commands);
        }

        [Fact]
        public void AnEndedTrialRefusesEveryCommand()
        {
            // The license file is dated 31 days back, so StartService, which passes an empty
            // license, runs with an ended trial.
            File.WriteAllText("nest_license.json", Newtonsoft.Json.JsonConvert.SerializeObject(DateTime.Now.AddDays(-31)));
            var service = StartService();

            service.SendCommandByName("Hall", "heatHoldTemp", 23.0);
            // One second gives a refused command time to reach the stub if it were sent.
            Thread.Sleep(1000);
            Assert.Equal(0, _cloud.Commands);
        }

        [Fact]
        public void StopEndsPollingAndAStartAfterItRefreshesTheTokenAgain()
        {
            var service = StartService();
            service.Stop();
            // This pause lets an update already on its way arrive before the count is taken.
            Thread.Sleep(1000);
            var count = Updates().Count;

            // For 11 seconds after Stop, no further update may arrive.
            Thread.Sleep(11000);
            Assert.Equal(count, Updates().Count);

            var token = Token().AccessToken;
            service.StartToken();
            Assert.True(WaitUntil(() => Token().AccessToken != token, 5));
        }

        private Gateway StartGateway()
        {
            var gateway = new Gateway();
            // The gateway sends each state as a JSON string, which is parsed and added like the
            // service's states.
            gateway.OnUpdateUi += (sender, e) => Add(JObject.Parse(e.Value));
            gateway.Init("client", "secret", "", "http://localhost", "project");
            return gateway;
        }

        private NestDriverService NewService()
        {
            var service = new NestDriverService(new ConnectionInfo("client", "secret", "http://localhost"), "project", new Logger());
            service.Init();
            return service;
        }

        // Joins the service as Gateway does, without its start delays.
        private NestDriverService StartService()
        {
            var service = NewService();
            service.CreateLicense("");
            service.GetToken(_code);
            // StartToken is called only once the token file holds an access token from the
            // exchange above.
            Assert.True(WaitUntil(() => File.Exists(TokenFile) && Token() != null && Token().AccessToken != "", 5));
            service.StartToken();
            service.Start();
            // AutoInit passes the devices found, and each one is added to the service with its
            // state sent to the list.
            service.AutoInit(devices =>
            {
                foreach (var device in devices)
                {
                    service.AddDevice(device);
                    device.UpdateUi += state => Add(JObject.FromObject(state));
                }
            });
            // Start counts as done at the first state, or fails after 15 seconds.
            Assert.True(WaitUntil(() => Updates().Count > 0, 15));
            return service;
        }

        private void Add(JObject update)
        {
            lock (_updates)
            {
                _updates.Add(update);
            }
        }

        private List<JObject> Updates()
        {
            lock (_updates)
            {
                // Callers get a copy, so they can enumerate it while callbacks keep adding.
                return _updates.ToList();
            }
        }

        private List<string> Names()
        {
            return Updates().Select(u => (string)u["name"]).Distinct().OrderBy(n => n).ToList();
        }

        private JObject Last(string name)
        {
            // Last throws if no state with that name has arrived.
            return Updates().Last(u => (string)u["name"] == name);
        }

        private static int[] Values(JObject update, params string[] names)
        {
            return names.Select(n => (int)update[n]).ToArray();
        }

        private static Token Token()
        {
            // The file is read again on every call, so each check sees the current token.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(File.ReadAllText(TokenFile));
        }

        private static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            // The condition is checked first, so one that already holds returns true without
            // waiting; otherwise it is checked every 100 ms until it holds or the deadline passes.
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
