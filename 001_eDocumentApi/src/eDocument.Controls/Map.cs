using Newtonsoft.Json.Linq;

namespace eDocument.Controls
{
    /// <summary>A map the user marks; the value names the map image kept with the instance's attachments.</summary>
    public class Map : Field
    {
        public Map(JObject json) : base(json)
        {
        }
    }
}
