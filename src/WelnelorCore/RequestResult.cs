using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorraRo.WelnelorCore.Web.Interfaces.WebRequestBuilding;

namespace DorraRo.WelnelorCore
{
    /// <summary>
    /// The outcome of a service call: the payload on success, the error messages on failure.
    /// </summary>
    public class RequestResult<T> : IEitherSuccessOrFailure<T>
    {
        private readonly T _value;

        private RequestResult(bool isSuccess, T value, IEnumerable<string> errors)
        {
            IsSuccess = isSuccess;
            _value = value;
            Errors = errors;
        }

        public bool IsSuccess { get; }

        public IEnumerable<string> Errors { get; }

        /// <summary>
        /// The payload; a failure has none and gives default(T), e.g. null.
        /// </summary>
        public Task<T> Result()
        {
            return Task.FromResult(_value);
        }

        public static RequestResult<T> Successful(T value)
        {
            return new RequestResult<T>(true, value, Enumerable.Empty<string>());
        }

        public static RequestResult<T> Failure(string message = null)
        {
            return new RequestResult<T>(false, default(T), message == null ? Enumerable.Empty<string>() : new[] { message });
        }
    }

    /// <summary>
    /// The payload of calls whose answer carries nothing.
    /// </summary>
    public class Unit
    {
    }

    /// <summary>
    /// One page of tracked mails with the list's totals.
    /// </summary>
    public class TrackingRequestTemplate
    {
        public int ItemCount { get; set; }
        public int TotalPages { get; set; }
        public IEnumerable<TrackingDetail> TrackingDetails { get; set; }
    }
}
