// Does the SIMPL program's part on this machine: one gateway (Gateway) and one NESTTHERMOSTAT SIMPL+
// module per thermostat name, their signals joined as the SIMPL program joins them.
// Usage: NestHost <clientId> <clientSecret> <license> <redirectUrl> <projectId> <thermostat name>...
// Input lines: "code <code>", or "<name> mode|heat|cool <number>".
using System;
using System.Collections.Generic;
using System.Linq;
using Braretia.Driver.Nest.Simpl;
using Crestron.Logos.SplusObjects;
using UserModule_NESTTHERMOSTAT;

var gateway = new Gateway();
var modules = new Dictionary<string, UserModuleClass_NESTTHERMOSTAT>();
foreach (var name in args.Skip(5))
{
    var module = new UserModuleClass_NESTTHERMOSTAT(name, name, CrestronStringEncoding.eEncodingASCII);
    module.LogosSplusInitialize();
    module.m_ParameterList[10].SetValue(name);
    module.LogosSimplSharpInitialize();
    module.FunctionMain(null);
    module.m_StringOutputList[5].Changed += gateway.SendCommand;
    modules[name] = module;
}

// A module's feedback outputs as one line, printed each time it changes.
string Feedback(string name, UserModuleClass_NESTTHERMOSTAT module)
{
    return string.Format("{0}: ISONLINEFB={1} ISCELSIUSFB={2} TEMPERATUREFB={3} HUMIDITYFB={4} HEATHOLDTEMPFB={5} COOLHOLDTEMPFB={6} HVACMODEFB={7}",
        name, module.m_DigitalOutputList[0].Value, module.m_DigitalOutputList[1].Value, module.m_AnalogOutputList[0].Value, module.m_AnalogOutputList[3].Value,
        module.m_AnalogOutputList[2].Value, module.m_AnalogOutputList[1].Value, module.m_StringOutputList[4].Value);
}

var feedback = modules.ToDictionary(m => m.Key, m => Feedback(m.Key, m.Value));
gateway.OnUpdateUi += (sender, e) =>
{
    lock (feedback)
    {
        foreach (var module in modules)
        {
            module.Value.m_StringInputList[3].SetValue(e.Value);
            var line = Feedback(module.Key, module.Value);
            if (line != feedback[module.Key])
            {
                feedback[module.Key] = line;
                Console.WriteLine(line);
            }
        }
    }
};
gateway.Init(args[0], args[1], args[2], args[3], args[4]);

var inputs = new Dictionary<string, uint> { ["cool"] = 0, ["heat"] = 1, ["mode"] = 2 };
string input;
while ((input = Console.ReadLine()) != null)
{
    var words = input.Trim().Split(' ');
    if (words.Length == 2 && words[0] == "code")
    {
        gateway.SetCode(words[1]);
        continue;
    }
    var target = string.Join(" ", words.Take(words.Length - 2));
    if (words.Length >= 3 && modules.ContainsKey(target) && inputs.ContainsKey(words[words.Length - 2]) && ushort.TryParse(words[words.Length - 1], out var value))
    {
        modules[target].m_AnalogInputList[inputs[words[words.Length - 2]]].SetValue(value);
        continue;
    }
    Console.WriteLine("Usage: code <code> | <name> mode|heat|cool <number> (mode: 1 HEATCOOL, 2 HEAT, 3 COOL, 4 OFF; temperatures x100)");
}
