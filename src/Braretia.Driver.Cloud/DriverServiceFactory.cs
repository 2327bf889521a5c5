/*
 * Declares an empty public class with no members or behavior.
 */
namespace Braretia.Driver.Cloud
{
    public class DriverServiceFactory
    {
    }
}
