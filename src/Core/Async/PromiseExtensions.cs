/*
 * Ties a promise to an HTTP response. On success the response finishes with status OK, and for
 * typed promises the value becomes its content. On rejection it finishes with InternalServerError
 * and the error's text as content. The overloads taking callbacks let a caller replace either
 * branch, and a supplied callback then owns finishing the response.
 */
using Openlabs.Mgcxm.Internal;
using Openlabs.Mgcxm.Net;

namespace SolneZo.Core.Async {
    public static class PromiseExtensions {
        public static IPromise WriteOnSuccess(this IPromise promise, MgcxmHttpRequest request, MgcxmHttpResponse response) {
            // The Then and Catch callbacks run on whichever thread settles the promise, or on the
            // calling thread if it has already settled.
            return promise.Then(() => { response.Status(HttpStatusCodes.OK).Finish(); })
                          .Catch((ex) => {
                               response.Status(HttpStatusCodes.InternalServerError).Content<string>(ex.ToString()).Finish();
                           });
        }

        /// <summary>
        /// Behaves like the shorter overload when both callbacks are null. A call passing only
        /// request and response binds to the shorter overload, since C# prefers the candidate
        /// without omitted optional parameters.
        /// </summary>
        public static IPromise WriteOnSuccess(this IPromise promise, MgcxmHttpRequest request, MgcxmHttpResponse response, Action onSuccess = null, Action<Error> onError = null) {
            return promise.Then(() => {
                              if (onSuccess == null) {
                                  response.Status(HttpStatusCodes.OK).Finish();
                                  return;
                              }

                              // Replaces the OK response, so the response is left for onSuccess to
                              // finish.
                              onSuccess();
                          })
                          .Catch((ex) => {
                               if (onError == null) {
                                   response.Status(HttpStatusCodes.InternalServerError).Content<string>(ex.ToString()).Finish();
                                   return;
                               }

                               onError(ex);
                           });
        }

        /// <summary>
        /// Writes the resolved value as content, and logs the error before answering a rejection.
        /// </summary>
        public static IPromise<T> WriteOnItem<T>(this IPromise<T> promise, MgcxmHttpRequest request, MgcxmHttpResponse response) {
            return promise.Then((value) => { response.Status(HttpStatusCodes.OK).Content<T>(value).Finish(); })
                          .Catch((ex) => {
                              Logger.Error($"Failed to execute promise: {ex}");
                               response.Status(HttpStatusCodes.InternalServerError).Content<string>(ex.ToString()).Finish();
                           });
        }

        public static IPromise<T> WriteOnItem<T>(this IPromise<T> promise, MgcxmHttpRequest request, MgcxmHttpResponse response, Action<T> onSuccess = null, Action<Error> onError = null) {
            return promise.Then((value) => {
                              if (onSuccess == null) {
                                  response.Status(HttpStatusCodes.OK).Content<T>(value).Finish();
                                  return;
                              }

                              onSuccess(value);
                          })
                          .Catch((ex) => {
                               // Passing onError skips both the log line and the error response.
                               if (onError == null) {
                                   Logger.Error($"Failed to execute promise: {ex}");
                                   response.Status(HttpStatusCodes.InternalServerError).Content<string>(ex.ToString()).Finish();
                                   return;
                               }

                               onError(ex);
                           });
        }
    }
}
