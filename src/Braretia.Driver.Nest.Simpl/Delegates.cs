/*
 * Event handler signatures for the string and decoded-update events raised by the gateway and
 * thermostat wrappers.
 */
namespace Braretia.Driver.Nest.Simpl
{
    public delegate void ShortEventHadler(object sender, SimplStringEventArgs e);

    public delegate void UpdateUiEventHadler(object sender, UpdateUiEventArgs e);

    public delegate void StringEventHadler(object sender, SimplStringEventArgs e);
}
