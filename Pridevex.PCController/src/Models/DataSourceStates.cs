namespace Pridevex.PCController.Models
{
    /// <summary>
    /// State of the document model's data sources (DocumentModel.State).
    /// </summary>
    public enum DataSourceStates
    {
        Ready
    }
}
