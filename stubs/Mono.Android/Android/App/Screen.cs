// The device's screen, as the Android stand-in's parts show texts on it (snackbars, started
// activities). Not an Android type: the hook that the device program sets.
using System;

namespace Android.App
{
  public static class Screen
  {
    /// <summary>Shows a text to the user; unset, the text goes to standard output.</summary>
    public static Action<string> Show { get; set; }

    internal static void Display(string text)
    {
      if (Show != null)
      {
        Show(text);
      }
      else
      {
        Console.Out.WriteLine(text);
      }
    }
  }
}
