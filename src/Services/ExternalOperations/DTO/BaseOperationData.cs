namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    /// <summary>
    /// Base of the data sent through the external operations.
    /// </summary>
    internal abstract class BaseOperationData
    {
    }
}
