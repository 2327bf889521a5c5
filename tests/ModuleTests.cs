/*
 * Runs the generated thermostat module outside a control system, initialized in order and with
 * parameter 10 set to "Hall". Command strings on string output 5 are recorded, while analog inputs
 * 1 and 2 and JSON states on string input 3 drive the module. Only the state named "Hall" may
 * reach the outputs.
 */
using System.Collections.Generic;
using Crestron.Logos.SplusObjects;
using UserModule_NESTTHERMOSTAT;
using Xunit;

namespace Braretia.Driver.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void TheModuleSendsItsCommandsAndTakesOnlyTheStateOfItsName()
        {
            var module = new UserModuleClass_NESTTHERMOSTAT("Hall", "Hall", CrestronStringEncoding.eEncodingASCII);
            module.LogosSplusInitialize();
            module.m_ParameterList[10].SetValue("Hall");
            module.LogosSimplSharpInitialize();
            module.FunctionMain(null);
            var commands = new List<string>();
            // Subscribing after FunctionMain records only the commands caused by the inputs below.
            module.m_StringOutputList[5].Changed += commands.Add;

            // Setting analog input 2 to 1 gives the hvacMode command "HEATCOOL".
            module.m_AnalogInputList[2].SetValue(1);
            // The value 2150 is divided by 100 and sent as a heatHoldTemp of 21.5.
            module.m_AnalogInputList[1].SetValue(2150);
            module.m_StringInputList[3].SetValue("{\"name\":\"Hall\",\"isOnline\":1,\"temperature\":2050,\"hvacMode\":\"HEAT\"}");
            // This state belongs to Office, so the outputs must keep Hall's values: online 1,
            // temperature 2050 and mode HEAT.
            module.m_StringInputList[3].SetValue("{\"name\":\"Office\",\"isOnline\":0,\"temperature\":7160,\"hvacMode\":\"COOL\"}");

            Assert.Equal(new[] { "{\"id\":\"Hall\",\"type\":\"hvacMode\",\"value\":\"HEATCOOL\"}", "{\"id\":\"Hall\",\"type\":\"heatHoldTemp\",\"value\":21.5}" }, commands);
            Assert.Equal(1, module.m_DigitalOutputList[0].Value);
            Assert.Equal(2050, module.m_AnalogOutputList[0].Value);
            Assert.Equal("HEAT", module.m_StringOutputList[4].Value);
        }
    }
}
