/*
 * Component holding a single boolean value and no behaviour.
 */
using Newtonsoft.Json;

namespace privalia
{
    public class CItemPool : Component
    {
        public bool value { get; set; }
    }
}
