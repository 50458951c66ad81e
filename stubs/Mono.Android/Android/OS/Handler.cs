// Stands in for Android's android.os.Handler: posts actions to a looper's thread, now or later.
using System;
using System.Threading.Tasks;

namespace Android.OS
{
  public class Handler
  {
    private readonly Looper _looper;

    public Handler(Looper looper)
    {
      _looper = looper;
    }

    public bool Post(Action action)
    {
      _looper.Post(action);
      return true;
    }

    public bool PostDelayed(Action action, long delayMillis)
    {
      Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => _looper.Post(action));
      return true;
    }
  }
}
