using Crestron.SimplSharp;
using Braretia.Driver.Cloud;

namespace Braretia.Driver.Nest
{
    /// <summary>
    /// The delegate used to pass the parsed message to be handled by the right method
    /// </summary>
    public delegate void UiDelegate(object sender, UiEvent e);
}
