// Stand-in for UniTask (Cysharp.Threading.Tasks), which is not served here: UniTask and UniTask<T>
// are async return types and awaitables built over System.Threading.Tasks.Task. There is no
// engine player loop, so NextFrame yields to the thread pool for one frame of about 16 ms.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task task;

        internal UniTask(Task task)
        {
            this.task = task;
        }

        /// <summary>
        /// Awaiting the same value more than once works here, since a Task may be awaited again; in
        /// UniTask most sources may be awaited only once.
        /// </summary>
        public TaskAwaiter GetAwaiter()
        {
            return (task ?? Task.CompletedTask).GetAwaiter();
        }

        public static UniTask NextFrame()
        {
            return new UniTask(Task.Delay(16));
        }

        /// <summary>
        /// Waits in wall-clock time on a timer. By default, UniTask's Delay counts game time, which
        /// follows Time.timeScale, and ends on a player loop frame.
        /// </summary>
        public static UniTask Delay(int millisecondsDelay)
        {
            return new UniTask(Task.Delay(millisecondsDelay));
        }

        public static UniTask<(bool hasResultLeft, T result)> WhenAny<T>(UniTask<T> leftTask, UniTask rightTask)
        {
            return new UniTask<(bool, T)>(WhenAnyCore(leftTask.AsTask(), rightTask.AsTask()));
        }

        private static async Task<(bool, T)> WhenAnyCore<T>(Task<T> left, Task right)
        {
            if (await Task.WhenAny(left, right) == left)
            {
                return (true, await left);
            }

            await right;
            return (false, default);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task;

        internal UniTask(Task<T> task)
        {
            this.task = task;
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return AsTask().GetAwaiter();
        }

        internal Task<T> AsTask()
        {
            return task ?? Task.FromResult(default(T));
        }
    }

    /// <summary>
    /// Only a result can be set on this source. UniTask's class can also be faulted or cancelled.
    /// </summary>
    public class UniTaskCompletionSource<T>
    {
        private readonly TaskCompletionSource<T> _source =
            new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public UniTask<T> Task => new UniTask<T>(_source.Task);

        public bool TrySetResult(T result)
        {
            return _source.TrySetResult(result);
        }
    }

    public static class UniTaskExtensions
    {
        internal static Task AsTask(this UniTask task)
        {
            return task.task ?? Task.CompletedTask;
        }

        /// <summary>
        /// Runs the task without awaiting it. A failure is logged, as the real library reports
        /// unobserved exceptions.
        /// </summary>
        public static void Forget(this UniTask task)
        {
            task.Forget(e => UnityEngine.Debug.LogError(e));
        }

        /// <summary>
        /// Runs the task without awaiting it and hands a failure to exceptionHandler. There is no
        /// engine main thread here, so the handler runs where the task ends.
        /// </summary>
        public static void Forget(this UniTask task, Action<Exception> exceptionHandler, bool handleExceptionOnMainThread = true)
        {
            task.AsTask().ContinueWith(t => exceptionHandler(t.Exception.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        public static void Forget<T>(this UniTask<T> task)
        {
            new UniTask(task.AsTask()).Forget();
        }

        public static UniTask ContinueWith<T>(this UniTask<T> task, Action<T> continuationFunction)
        {
            return new UniTask(ContinueWithCore(task.AsTask(), continuationFunction));
        }

        private static async Task ContinueWithCore<T>(Task<T> task, Action<T> continuationFunction)
        {
            continuationFunction(await task);
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder;

        public static AsyncUniTaskMethodBuilder Create()
        {
            return new AsyncUniTaskMethodBuilder { _builder = AsyncTaskMethodBuilder.Create() };
        }

        public UniTask Task => new UniTask(_builder.Task);

        public void SetException(Exception exception) => _builder.SetException(exception);

        public void SetResult() => _builder.SetResult();

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => _builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> _builder;

        public static AsyncUniTaskMethodBuilder<T> Create()
        {
            return new AsyncUniTaskMethodBuilder<T> { _builder = AsyncTaskMethodBuilder<T>.Create() };
        }

        public UniTask<T> Task => new UniTask<T>(_builder.Task);

        public void SetException(Exception exception) => _builder.SetException(exception);

        public void SetResult(T result) => _builder.SetResult(result);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => _builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
    }
}
