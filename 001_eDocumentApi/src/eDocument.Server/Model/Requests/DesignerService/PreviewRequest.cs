using System;
using eDocument.Core.Actions;

namespace eDocument.Server.Model.Requests.DesignerService
{
    /// <summary>A form of the designer to be shown in one of the customer's viewers before it is saved.</summary>
    public class PreviewRequest : RequestBase
    {
        /// <summary>The customer's username.</summary>
        public string CustomerId { get; set; }
        public Guid ViewerId { get; set; }
        public string DocumentJson { get; set; }

        /// <summary>The form's texts: { culture: { key: text } }.</summary>
        public string Resources { get; set; }

        public ForwardValidationMode ForwardValidationMode { get; set; }
        public BackwardValidationMode BackwardValidationMode { get; set; }
    }
}
