/*
 * Tests Promise and Promise<T>: whether their callbacks run when added before, during or after
 * settling, how they handle a throwing action or callback, that a second settle is refused,
 * cancelled promises, and the HTTP answer helpers. Actions run on another thread, so
 * ManualResetEventSlim gates hold an action back until the test has attached its callbacks, and
 * events or TaskCompletionSources carry results back to the test. Settled spins on MoveNext until
 * a promise stops reporting that it is pending. Answer serves one real request on a free loopback
 * port so the WriteOn helpers can be checked end to end.
 */
using System.Net;
using System.Net.Sockets;
using Openlabs.Mgcxm.Net;
using SolneZo.Core;
using SolneZo.Core.Async;

namespace SolneZo.Tests {
    public class PromiseTests {
        /// <summary>
        /// Every wait is bounded by this limit, so a promise that never settles fails the test
        /// instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(10);

        [Fact]
        public void Promise_CallbacksAddedBeforeItSettlesRun() {
            var gate = new ManualResetEventSlim();
            var calls = new List<string>();
            var done = new ManualResetEventSlim();
            // The gate keeps the action from resolving until the whole Then/Catch/Finally chain is
            // attached.
            IPromise promise = new Promise(p => { gate.Wait(); p.Resolve(); });
            promise.Then(() => calls.Add("then")).Catch(_ => calls.Add("catch")).Finally(() => { calls.Add("finally"); done.Set(); });

            gate.Set();
            // Callbacks run on the promise's own thread, so the test must wait for Finally to
            // signal before it reads calls.
            Assert.True(done.Wait(Limit));
            // On success the Catch callback is skipped, and Then runs before Finally.
            Assert.Equal(new[] { "then", "finally" }, calls);
        }

        [Fact]
        public async Task PromiseOfT_ValueAndErrorReachTheirCallbacks() {
            var gate = new ManualResetEventSlim();
            var value = new TaskCompletionSource<int>();
            IPromise<int> resolved = new Promise<int>(p => { gate.Wait(); p.Resolve(42); });
            // The value arrives on another thread, so a TaskCompletionSource hands it back to the
            // awaiting test.
            resolved.Then(value.SetResult);

            var error = new TaskCompletionSource<Error>();
            IPromise<int> rejected = new Promise<int>(p => { gate.Wait(); p.Reject(Error.Create(7, "Failed")); });
            // If Then is wrongly reached it completes the task with Error.Empty, so the errorCode
            // check that follows fails.
            rejected.Then(_ => error.SetResult(Error.Empty)).Catch(error.SetResult);

            gate.Set();
            Assert.Equal(42, await value.Task.WaitAsync(Limit));
            Assert.Equal(7, (await error.Task.WaitAsync(Limit)).errorCode);
        }

        [Fact]
        public void Promise_CallbacksAddedAfterItSettlesRunAtOnce() {
            // The promise is fully settled before any callback is added.
            var promise = Settled(new Promise<string>(p => p.Resolve("done")));

            string item = null;
            bool then = false, finished = false;
            ((IPromise<string>) promise).Then(x => item = x).Finally(() => finished = true);
            // Seen as IPromise, a resolved Promise<T> runs a Then callback that takes no value.
            ((IPromise) promise).Then(() => then = true);
            // No wait is needed here: a callback added after settling runs at once, on the calling
            // thread.
            Assert.Equal("done", item);
            Assert.True(then);
            Assert.True(finished);

            // Only Catch should run on a rejected promise, so then keeps the true value it got
            // above.
            var rejected = Settled(new Promise(p => p.Reject(Error.Create(4, "No"))));
            Error caught = Error.Empty;
            ((IPromise) rejected).Then(() => then = false).Catch(e => caught = e);
            Assert.Equal(4, caught.errorCode);
            Assert.True(then);
        }

        [Fact]
        public void Promise_CallbacksAddedWhileItSettlesRun() {
            // The first callback keeps the pool thread inside Resolve, then Reject, while the test
            // adds a second one.
            var gate = new ManualResetEventSlim();
            // settling signals that the first callback has started, so the second callback is
            // added while the promise is still inside Resolve or Reject.
            var settling = new ManualResetEventSlim();
            // The count is 2: one late callback for each of the two promises.
            var ran = new CountdownEvent(2);
            IPromise resolved = new Promise(p => { gate.Wait(); p.Resolve(); });
            // The 300 ms sleep keeps the settling thread busy while the test adds the second
            // callback.
            resolved.Then(() => { settling.Set(); Thread.Sleep(300); });
            gate.Set();
            Assert.True(settling.Wait(Limit));
            resolved.Then(() => ran.Signal());

            // Both events are reset so the second half can use them again for the rejecting
            // promise.
            gate.Reset();
            settling.Reset();
            IPromise<int> rejected = new Promise<int>(p => { gate.Wait(); p.Reject(Error.Create(3, "No")); });
            rejected.Catch(_ => { settling.Set(); Thread.Sleep(300); });
            gate.Set();
            Assert.True(settling.Wait(Limit));
            rejected.Catch(_ => ran.Signal());
            // The failure message reports how many late callbacks never ran.
            Assert.True(ran.Wait(Limit), $"{ran.CurrentCount} callbacks never ran");
        }

        [Fact]
        public void Promise_SettlesThoughTheActionOrACallbackThrows() {
            // An action that throws before settling rejects the promise.
            Error plain = Error.Empty, typed = Error.Empty;
            ((IPromise) Settled(new Promise(_ => throw new InvalidOperationException("broken")))).Catch(e => plain = e);
            ((IPromise<int>) Settled(new Promise<int>(_ => throw new InvalidOperationException("broken")))).Catch(e => typed = e);
            // The thrown exception becomes errorCode PromiseActionFailed, and its message becomes
            // the detail.
            Assert.Equal((ErrorType.PromiseActionFailed, "broken"), (plain.errorCode, plain.detail));
            Assert.Equal(ErrorType.PromiseActionFailed, typed.errorCode);

            // A then or catch callback that throws leaves the promise settled, and its finally
            // callbacks still run.
            var finallies = 0;
            // The gate makes the throwing callbacks get attached first, so they run during
            // settling and not at the time they are added.
            var gate = new ManualResetEventSlim();
            var resolved = new Promise(p => { gate.Wait(); p.Resolve(); });
            var resolvedOfT = new Promise<int>(p => { gate.Wait(); p.Resolve(1); });
            var rejected = new Promise<int>(p => { gate.Wait(); p.Reject(Error.Create(5, "No")); });
            ((IPromise) resolved).Then(() => throw new InvalidOperationException("then")).Finally(() => Interlocked.Increment(ref finallies));
            ((IPromise<int>) resolvedOfT).Then(_ => throw new InvalidOperationException("then")).Finally(() => Interlocked.Increment(ref finallies));
            ((IPromise<int>) rejected).Catch(_ => throw new InvalidOperationException("catch")).Finally(() => Interlocked.Increment(ref finallies));
            gate.Set();
            // Even though a callback threw, each promise still ends in the state its action chose.
            Assert.True(Settled(resolved).HasSucceeded);
            Assert.True(Settled(resolvedOfT).HasSucceeded);
            Assert.True(Settled(rejected).HasError);
            // All three Finally callbacks ran, one per promise, despite the throwing callbacks
            // before them.
            Assert.Equal(3, finallies);
        }

        [Fact]
        public void Promise_SettlingTwiceIsRefused() {
            var promise = Settled(new Promise(p => p.Resolve()));
            // A second Resolve throws a SolneZoErrorException whose message carries the
            // PromiseAlreadyCompleted code.
            var ex = Assert.Throws<SolneZoErrorException>(promise.Resolve);
            Assert.Contains($"(error code: {ErrorType.PromiseAlreadyCompleted})", ex.Message);
            // Rejecting a promise that has already resolved is refused in the same way.
            Assert.Throws<SolneZoErrorException>(() => promise.Reject(Error.Create(1, "late")));

            var rejected = Settled(new Promise<int>(p => p.Reject(Error.Create(2, "first"))));
            // Resolving a promise that has already been rejected is refused too.
            Assert.Throws<SolneZoErrorException>(() => rejected.Resolve(1));
        }

        [Fact]
        public void CancelledPromise_RejectsWithCancelled() {
            Error plain = Error.Empty, typed = Error.Empty;
            ((IPromise) Settled(new CancelledPromise())).Catch(e => plain = e);
            ((IPromise<int>) Settled(new CancelledPromise<int>())).Catch(e => typed = e);

            Assert.Equal(ErrorType.Cancelled, plain.errorCode);
            Assert.Equal(ErrorType.Cancelled, typed.errorCode);
        }

        [Fact]
        public void WriteOnSuccess_AnswersTheRequest() {
            // By default, success answers 200 with an empty body, and rejection answers 500 with
            // the error's text.
            Assert.Equal((200, ""), Answer((request, response) => Settled(new Promise(p => p.Resolve())).WriteOnSuccess(request, response)));
            var error = Error.Create(9, "Broken");
            Assert.Equal((500, error.ToString()), Answer((request, response) => Settled(new Promise(p => p.Reject(error))).WriteOnSuccess(request, response)));
        }

        [Fact]
        public void WriteOnItem_AnswersWithTheValue() {
            // The resolved value is written as its string form, so 42 becomes "42".
            Assert.Equal((200, "42"), Answer((request, response) => Settled(new Promise<int>(p => p.Resolve(42))).WriteOnItem(request, response)));
            var error = Error.Create(9, "Broken");
            Assert.Equal((500, error.ToString()), Answer((request, response) => Settled(new Promise<int>(p => p.Reject(error))).WriteOnItem(request, response)));
        }

        [Fact]
        public void WriteCallbacks_ReplaceTheDefaultAnswer() {
            // A supplied onSuccess replaces the default answer, so the callback has to set the
            // status and finish the response itself.
            Assert.Equal((200, "custom"), Answer((request, response) => Settled(new Promise(p => p.Resolve()))
                .WriteOnSuccess(request, response, onSuccess: () => response.Status(HttpStatusCodes.OK).Content("custom").Finish())));
            // The callback chose status 200 for an error, which shows that the default 500 answer
            // was not written.
            Assert.Equal((200, "error 9"), Answer((request, response) => Settled(new Promise<int>(p => p.Reject(Error.Create(9, "Broken"))))
                .WriteOnItem(request, response, onError: e => response.Status(HttpStatusCodes.OK).Content($"error {e.errorCode}").Finish())));
        }

        /// <summary>
        /// Waits until the promise settled, so callbacks added then run at once.
        /// </summary>
        private static T Settled<T>(T promise) where T : System.Collections.IEnumerator {
            // SpinUntil returns false on timeout, which fails the assertion; MoveNext returning
            // false means the promise is no longer pending.
            Assert.True(SpinWait.SpinUntil(() => !promise.MoveNext(), Limit));
            return promise;
        }

        /// <summary>
        /// Serves one request on 127.0.0.1 through the given handler and gives back its answer.
        /// </summary>
        private static (int, string) Answer(Action<MgcxmHttpRequest, MgcxmHttpResponse> handle) {
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            using var client = new System.Net.Http.HttpClient { Timeout = Limit };
            // The request is started but not awaited, so the listener has a request to accept.
            var answer = client.GetAsync($"http://127.0.0.1:{port}/");
            // WaitAsync throws a TimeoutException if no request arrives within the limit.
            var context = listener.GetContextAsync().WaitAsync(Limit).Result;
            // The handler must finish the response, or answer.Result waits until the client
            // timeout runs out.
            handle(new MgcxmHttpRequest(context), new MgcxmHttpResponse(context));
            var response = answer.Result;
            return ((int) response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        internal static int FreePort() {
            // Port 0 lets the system pick a free port, and the socket is stopped so HttpListener
            // can bind to it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint) socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
