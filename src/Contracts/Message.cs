/*
 * Holds one message text, read from error bodies by RequestException.
 */
using Newtonsoft.Json;

namespace GarroLix.Contracts
{
    internal class Message
    {
        public string message { get; set; }
    }
}
