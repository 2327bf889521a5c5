// Stand-in for Google's servers: the OAuth token endpoint of Google's sign-in and the Smart Device
// Management API, on 127.0.0.1, for running and testing the driver on this machine. Its devices come from
// devices.json and change with the commands it receives. Not Google's code.
// Usage: NestCloud <port> <clientId> <clientSecret> <projectId>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace NestCloud
{
    public class CloudStub
    {
        private const string ModeTrait = "sdm.devices.traits.ThermostatMode";
        private const string SetpointTrait = "sdm.devices.traits.ThermostatTemperatureSetpoint";
        private const string SetpointCommand = "sdm.devices.commands.ThermostatTemperatureSetpoint.";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _devicesPath;
        private readonly HashSet<string> _accessTokens = new HashSet<string>();
        private readonly HashSet<string> _refreshTokens = new HashSet<string>();

        public CloudStub(int port, string clientId, string clientSecret, string projectId)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _devicesPath = "/v1/enterprises/" + projectId + "/devices";
            var data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "devices.json")).Replace("{project}", projectId);
            Devices = JsonNode.Parse(data)["devices"].AsArray();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>The one-time authorisation code that Google's consent page would hand out.</summary>
        public string Code { get; private set; } = NewSecret();

        public JsonArray Devices { get; }

        /// <summary>How many commands were received.</summary>
        public int Commands { get; private set; }

        public static void Main(string[] args)
        {
            var cloud = new CloudStub(int.Parse(args[0]), args[1], args[2], args[3]);
            cloud.Start();
            Console.WriteLine("Nest cloud stand-in on http://127.0.0.1:" + args[0]);
            Console.WriteLine("Authorisation code: " + cloud.Code);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        public JsonNode Device(string id)
        {
            return Devices.FirstOrDefault(d => ((string)d["name"]).EndsWith("/" + id));
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int code;
                string body;
                lock (Devices)
                {
                    try
                    {
                        (code, body) = Handle(context.Request);
                    }
                    catch (Exception e)
                    {
                        (code, body) = Error(400, e.Message);
                    }
                }
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, code);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Handle(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            // Token parameters are read only from the query string. Google's endpoint also accepts
            // them form-encoded in the POST body, as OAuth 2.0 specifies.
            if (request.HttpMethod == "POST" && path == "/oauth2/v4/token")
            {
                return Token(request.QueryString);
            }
            if (!path.StartsWith(_devicesPath))
            {
                return Error(404, "Not found");
            }
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("Bearer ") || !_accessTokens.Contains(authorization.Substring(7)))
            {
                return Error(401, "Request had invalid authentication credentials");
            }

            var parts = path.Substring(_devicesPath.Length).TrimStart('/').Split(':');
            if (request.HttpMethod == "GET" && parts[0] == string.Empty)
            {
                return (200, new JsonObject { ["devices"] = new JsonArray(Devices.Select(View).ToArray()) }.ToJsonString());
            }
            var device = Device(parts[0]);
            if (device == null)
            {
                return Error(404, "Device not found");
            }
            if (request.HttpMethod == "GET" && parts.Length == 1)
            {
                return (200, View(device).ToJsonString());
            }
            if (request.HttpMethod == "POST" && parts.Length == 2 && parts[1] == "executeCommand")
            {
                return Execute(device, JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()));
            }
            return Error(404, "Not found");
        }

        private (int, string) Token(NameValueCollection query)
        {
            var grant = query["grant_type"];
            bool isCode = grant == "authorization_code" && Code != null && query["code"] == Code;
            bool isRefresh = grant == "refresh_token" && _refreshTokens.Contains(query["refresh_token"] ?? string.Empty);
            // A wrong client id or secret gives 400 invalid_grant here, where Google answers 401
            // invalid_client. This stub also ignores redirect_uri, which Google checks against the
            // one used to obtain the code.
            if (query["client_id"] != _clientId || query["client_secret"] != _clientSecret || !(isCode || isRefresh))
            {
                return (400, "{\"error\":\"invalid_grant\"}");
            }

            // Access tokens issued here never expire, despite expires_in. Google's stop working
            // after about an hour.
            var answer = new JsonObject { ["access_token"] = Issue(_accessTokens), ["expires_in"] = 3599, ["token_type"] = "Bearer" };
            if (isCode)
            {
                Code = null;
                answer["refresh_token"] = Issue(_refreshTokens);
            }
            return (200, answer.ToJsonString());
        }

        private (int, string) Execute(JsonNode device, JsonNode command)
        {
            Commands++;
            var traits = device["traits"];
            var parameters = command["params"];
            var mode = (string)traits[ModeTrait]?["mode"];
            switch ((string)command["command"])
            {
                case "sdm.devices.commands.ThermostatMode.SetMode":
                    if (!traits[ModeTrait]["availableModes"].AsArray().Any(m => (string)m == (string)parameters["mode"]))
                    {
                        break;
                    }
                    traits[ModeTrait]["mode"] = (string)parameters["mode"];
                    return (200, "{}");
                case SetpointCommand + "SetHeat" when mode == "HEAT":
                    traits[SetpointTrait]["heatCelsius"] = (double)parameters["heatCelsius"];
                    return (200, "{}");
                case SetpointCommand + "SetCool" when mode == "COOL":
                    traits[SetpointTrait]["coolCelsius"] = (double)parameters["coolCelsius"];
                    return (200, "{}");
                case SetpointCommand + "SetRange" when mode == "HEATCOOL":
                    traits[SetpointTrait]["heatCelsius"] = (double)parameters["heatCelsius"];
                    traits[SetpointTrait]["coolCelsius"] = (double)parameters["coolCelsius"];
                    return (200, "{}");
            }
            return Error(400, "Command not supported for this device in its mode");
        }

        // As Google answers: the setpoint trait holds only the fields of the current mode.
        private static JsonNode View(JsonNode device)
        {
            var copy = device.DeepClone();
            var mode = (string)copy["traits"][ModeTrait]?["mode"];
            if (copy["traits"][SetpointTrait] is JsonObject setpoint)
            {
                if (mode != "HEAT" && mode != "HEATCOOL")
                {
                    setpoint.Remove("heatCelsius");
                }
                if (mode != "COOL" && mode != "HEATCOOL")
                {
                    setpoint.Remove("coolCelsius");
                }
            }
            return copy;
        }

        private static (int, string) Error(int code, string message)
        {
            // Google's error body also has a status string, such as UNAUTHENTICATED, beside code
            // and message. This stub gives only code and message.
            return (code, new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } }.ToJsonString());
        }

        private static string Issue(HashSet<string> issued)
        {
            var secret = NewSecret();
            issued.Add(secret);
            return secret;
        }

        private static string NewSecret()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
