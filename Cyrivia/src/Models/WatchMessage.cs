/*
 * Empty model class whose only member is a parameterless constructor.
 */
namespace Cyrivia.Models
{
    public class WatchMessage
    {
        public WatchMessage()
        {
        }
    }
}
