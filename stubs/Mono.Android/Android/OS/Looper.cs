// Stands in for Android's android.os.Looper: the app's one main thread, running queued actions in
// order, with a synchronization context so that awaits on it come back to it.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
  public sealed class Looper
  {
    public static Looper MainLooper { get; } = new Looper();

    private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

    public Thread Thread { get; }

    private Looper()
    {
      Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
      Thread.Start();
    }

    public bool IsCurrentThread => Thread.CurrentThread == Thread;

    internal void Post(Action action) => _queue.Add(action);

    /// <summary>
    /// For the device: runs the action on the main thread and returns when it has run, with its
    /// exception if it threw.
    /// </summary>
    public void Invoke(Action action)
    {
      if (IsCurrentThread)
      {
        action();
        return;
      }
      ExceptionDispatchInfo failure = null;
      using (var done = new ManualResetEventSlim())
      {
        Post(() =>
        {
          try
          {
            action();
          }
          catch (Exception exception)
          {
            failure = ExceptionDispatchInfo.Capture(exception);
          }
          done.Set();
        });
        done.Wait();
      }
      failure?.Throw();
    }

    private void Loop()
    {
      SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
      foreach (var action in _queue.GetConsumingEnumerable())
      {
        action();
      }
    }

    private sealed class MainSynchronizationContext : SynchronizationContext
    {
      public override void Post(SendOrPostCallback callback, object state) => MainLooper.Post(() => callback(state));

      public override void Send(SendOrPostCallback callback, object state) => MainLooper.Invoke(() => callback(state));

      public override SynchronizationContext CreateCopy() => this;
    }
  }
}
