namespace eDocument.Core.Actions
{
    /// <summary>What the viewer validates when the user moves on to the next page: each field as it is left.</summary>
    public enum ForwardValidationMode
    {
        Field
    }

    /// <summary>What the viewer validates when the user goes back a page: each field as it is left.</summary>
    public enum BackwardValidationMode
    {
        Field
    }
}
