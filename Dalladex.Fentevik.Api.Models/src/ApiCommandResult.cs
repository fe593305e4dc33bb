namespace Dalladex.Fentevik.Api.Models
{
    /// <summary>
    /// The envelope of every api answer: Data holds the command's result, ResultCode tells whether
    /// it succeeded and ErrorMessage explains a failure.
    /// </summary>
    public class ApiCommandResult<T>
    {
        public T Data { get; set; }

        public ResultCodes ResultCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
