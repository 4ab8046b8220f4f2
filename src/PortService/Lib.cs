/*
 * Declares the public class Lib in PortService, with no members.
 */
namespace PortService
{
    public class Lib
    {
    }
}
