namespace Resto.Front.Api.ServiceTimeManagerPlugin.Services.ExternalOperations.DTO
{
    /// <summary>
    /// Answer of every external operation; Response is empty when IsSuccess is false.
    /// </summary>
    internal class CommonResponse<T> : BaseOperationData
    {
        public bool IsSuccess { get; set; }
        public T Response { get; set; }
    }
}
