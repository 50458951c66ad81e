using System.Collections.Generic;
using System.Threading;
using Android.App;
using DorbeNix.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Google.Android.Material.Snackbar;
using VelriVel.Droid;
using Xamarin.Forms;
using Xunit;

namespace DorbeNix.Tests
{
  /// <summary>
  /// The alert queue on the Android stand-in's snackbars: shown texts and dismissals, in order.
  /// </summary>
  [Collection("App")]
  public class AlertManager_AndroidTests
  {
    private readonly List<string> _events = new List<string>();
    private readonly RecordingAlertManager _alertManager;

    public AlertManager_AndroidTests()
    {
      Forms.Init(new Activity(), null);
      Screen.Show = text => Record("shown " + text);
      _alertManager = new RecordingAlertManager(this);
    }

    private class RecordingAlertManager : AlertManager_Android
    {
      private readonly AlertManager_AndroidTests _tests;

      public RecordingAlertManager(AlertManager_AndroidTests tests)
      {
        _tests = tests;
      }

      /// <summary>
      /// Recording before the base call keeps "dismissed" ahead of any show that the base handling
      /// triggers, and the first test's expected order depends on that.
      /// </summary>
      public override void OnDismissed(Snackbar transientBottomBar, int @event)
      {
        _tests.Record("dismissed");
        base.OnDismissed(transientBottomBar, @event);
      }
    }

    private void Record(string text)
    {
      lock (_events) _events.Add(text);
    }

    /// <summary>
    /// Polls every 100 ms for about 10 s at most. On a timeout it returns whatever was recorded, so
    /// a missing event fails the assertion instead of throwing.
    /// </summary>
    private List<string> WaitForEvents(int count)
    {
      for (var attempt = 0; attempt < 100; attempt++)
      {
        lock (_events)
          if (_events.Count >= count) return new List<string>(_events);
        Thread.Sleep(100);
      }
      lock (_events) return new List<string>(_events);
    }

    [Fact]
    public void Alert_ShowsTheSecondAlertAfterTheFirstIsDismissed()
    {
      _alertManager.Alert("Envoi", "Le dossier AB12CD a été envoyé.", 2);
      _alertManager.Alert("Envoi", "Le dossier EF34GH a été envoyé.", 2);

      Assert.Equal(new[]
      {
        "shown Envoi\nLe dossier AB12CD a été envoyé.",
        "dismissed",
        "shown Envoi\nLe dossier EF34GH a été envoyé."
      }, WaitForEvents(3));
    }

    [Fact]
    public void Alert_HoldsTheTextWhileAlertsAreDisabled()
    {
      _alertManager.AlertEnabled = false;
      _alertManager.Alert("Envoi", "Le dossier AB12CD a été envoyé.", 3);
      Thread.Sleep(1000);
      Assert.Empty(WaitForEvents(0));

      // Announces AlertEnabled changing from false to true, which releases the held text.
      Messenger.Default.Send(new PropertyChangedMessage<bool>(false, true, nameof(AbstractBaseViewModel.AlertEnabled)));

      Assert.Equal(new[] { "shown Envoi\nLe dossier AB12CD a été envoyé." }, WaitForEvents(1));
      Snackbar.OnUserAction();
      Assert.Equal("dismissed", WaitForEvents(2)[1]);
    }
  }
}
