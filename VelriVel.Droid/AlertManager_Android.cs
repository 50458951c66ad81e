/*
 * Queues snackbar alerts so that only one shows at a time, and holds alert text as plain strings
 * while AlertEnabled is false. Alert formats the text through AddToQueue and then calls Show,
 * which starts the front waiting snackbar after a delay. When OnDismissed runs for a snackbar, it
 * drops that bar, moves held bars and held text into the waiting list, and calls Show again, so
 * each dismissal starts the next alert. All three lists are shared state read and changed by these
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DorbeNix.Helpers;
using DorbeNix.Interfaces;
using DorbeNix.ViewModels;
using Google.Android.Material.Snackbar;
using Android.Graphics;
using DorbeNix;
using GalaSoft.MvvmLight.Messaging;

[assembly: Xamarin.Forms.Dependency(typeof(VelriVel.Droid.AlertManager_Android))]
namespace VelriVel.Droid
{
  public partial class AlertManager_Android : Snackbar.Callback, IAlertManager
  {
    public bool AlertEnabled { get; set; } = true;
    /// <summary>
    /// Snackbars in display order; index 0 is the one on screen or the next to start, and it leaves
    /// the list only in OnDismissed or Clear.
    /// </summary>
    private readonly List<Snackbar> _snackbarsWaiting;
    /// <summary>
    /// Snackbars built while the front bar was shown; they join the waiting list when a bar is
    /// dismissed.
    /// </summary>
    private readonly List<Snackbar> _snackbarsHolding;
    /// <summary>
    /// Formatted text kept while alerts are disabled; it becomes snackbars only once AlertEnabled
    /// is true again.
    /// </summary>
    private readonly List<string> _snackbarsMessageHolding;

    public AlertManager_Android()
    {
      _snackbarsWaiting = new List<Snackbar>();
      _snackbarsHolding = new List<Snackbar>();
      _snackbarsMessageHolding = new List<string>();

      // Turning alerts back on through the view models' AlertEnabled message flushes held messages
      // with an indefinite duration.
      Messenger.Default.Register<PropertyChangedMessage<bool>>(this, message =>
      {
        if (message.PropertyName.Equals(nameof(AbstractBaseViewModel.AlertEnabled)))
        {
          AlertEnabled = message.NewValue;
          if (AlertEnabled) Show((int) Duration.Indefinite);
        }
      });
    }

    private int ChooseDuration(int duration)
    {
      // Only AlertManager.Short gives LengthShort; Long and any other value give LengthLong.
      switch (duration)
      {
        case ((int) AlertManager.Short):
          return Snackbar.LengthShort;
        case ((int) AlertManager.Long):
          return Snackbar.LengthLong;
        default:
          return Snackbar.LengthLong;
      }
    }

    public void AddToQueue(string title, string message, int duration)
    {
      // Title and message must not be null, since Replace is called on them.
      var cleanTitle = title.Replace("\n", "");
      var cleanMessage = message.Replace("\n", "");
      string textToShow = null;

      // A blank part means no newline separator: title "Saved" with message "" gives "Saved",
      // while "Saved" with "Done" gives "Saved\nDone".
      if (string.IsNullOrWhiteSpace(cleanTitle) || string.IsNullOrWhiteSpace(cleanMessage))
      {
        textToShow = (string.IsNullOrEmpty(cleanTitle) ? string.Empty : cleanTitle);
        textToShow += (string.IsNullOrEmpty(cleanMessage) ? string.Empty : cleanMessage);
      }
      else
      {
        textToShow = string.Format(
          "{0}\n{1}",
          (string.IsNullOrEmpty(cleanTitle) ? string.Empty : cleanTitle),
          cleanMessage
        );
      }

      if (AlertEnabled)
      {
        var snackbar = BuildSnackBar(textToShow, ChooseDuration(duration));
        // A bar is held only while the front one is on screen; otherwise it simply queues behind
        // it.
        if (_snackbarsWaiting.Count > 0 && _snackbarsWaiting[0].IsShown)
        {
          _snackbarsHolding.Add(snackbar);
        }
        else
        {
          _snackbarsWaiting.Add(snackbar);
        }
      }
      else
      {
        _snackbarsMessageHolding.Add(textToShow);
      }
    }

    /// <summary>
    /// Show appropriate alert
    /// </summary>
    /// <param name="duration">Snackbar duration for the messages held while alerts were disabled</param>
    public void Show(int duration)
    {
      // Nothing starts while the front bar is shown; the next one is started from OnDismissed.
      if (_snackbarsWaiting.Count > 0 && !_snackbarsWaiting[0].IsShown && AlertEnabled)
      {
        ShowAlert();
      }
      else if (_snackbarsMessageHolding.Count > 0 && AlertEnabled)
      {
        for (var i = 0; i < _snackbarsMessageHolding.Count; i++)
        {
          var text = _snackbarsMessageHolding[i];
          _snackbarsWaiting.Add(BuildSnackBar(text, duration));
        }

        _snackbarsMessageHolding.Clear();

        ShowAlert();
      }
    }

    private void ShowAlert()
    {
      Task.Run(async () =>
      {
        // The 500 ms delay runs off the UI thread before Show is called on the front snackbar;
        // Clear or a dismissal may have emptied the queue meanwhile.
        await Task.Delay(500);
        if (_snackbarsWaiting.Count > 0) _snackbarsWaiting[0].Show();
      });
    }

    public override void OnDismissed(Snackbar transientBottomBar, int @event)
    {
      base.OnDismissed(transientBottomBar, @event);

      // Removing the dismissed bar first makes the next bar index 0 before Show runs.
      _snackbarsWaiting.Remove(transientBottomBar);
      if (_snackbarsHolding.Count > 0)
      {
        _snackbarsWaiting.AddRange(_snackbarsHolding);
        _snackbarsHolding.Clear();
      }

      if (_snackbarsMessageHolding.Count > 0 && AlertEnabled)
      {
        for (var i = 0; i < _snackbarsMessageHolding.Count; i++)
        {
          var text = _snackbarsMessageHolding[i];
          _snackbarsWaiting.Add(BuildSnackBar(text, transientBottomBar.Duration));
        }

        _snackbarsMessageHolding.Clear();
      }

      // The dismissed bar's duration becomes the duration for any text still held, and Show starts
      // the new front bar.
      Show(transientBottomBar.Duration);
    }

    /// <summary>
    /// Only the lists are emptied; a bar already on screen is not dismissed here.
    /// </summary>
    public void Clear()
    {
      _snackbarsWaiting.Clear();
      _snackbarsHolding.Clear();
      _snackbarsMessageHolding.Clear();
    }

    public void Alert(string title, string message, int duration)
    {
      AddToQueue(title, message, duration);

      // The mapped length is used only if Show builds snackbars from held text.
      Show(ChooseDuration(duration));
    }
  }
}
