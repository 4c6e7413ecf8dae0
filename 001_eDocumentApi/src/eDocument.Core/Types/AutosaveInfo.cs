using System;
using Newtonsoft.Json.Linq;

namespace eDocument.Core.Types
{
    /// <summary>A model the viewer is filling in, as autosaved: its JSON, whose it is, and whether it changed since it was given.</summary>
    public class AutosaveInfo
    {
        public string CustomerUsername { get; set; }

        /// <summary>The hashed id of the user.</summary>
        public string Username { get; set; }

        public Guid AutosaveId { get; set; }
        public JObject Model { get; set; }

        /// <summary>True when no stored instance had the autosave id when the model was given.</summary>
        public bool IsNew { get; set; }

        public bool IsDirty { get; set; }
        public string ConnectionId { get; set; }
    }
}
