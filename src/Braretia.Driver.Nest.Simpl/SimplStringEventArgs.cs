/*
 * Event payload wrapping one string, here the JSON of a thermostat update.
 */
namespace Braretia.Driver.Nest.Simpl
{
    using System;

    public class SimplStringEventArgs : EventArgs
    {
        public string Value { get; set; }
    }
}
