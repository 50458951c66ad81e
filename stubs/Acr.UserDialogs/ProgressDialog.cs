// Stands in for Acr.UserDialogs.IProgressDialog and its platform implementation: a loading dialog shown by the device.
using System;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        void Hide();
    }

    class ProgressDialog : IProgressDialog
    {
        private readonly string _title;

        private bool _shown;

        public ProgressDialog(string title)
        {
            _title = title;
            _shown = true;
            UserDialogs.Show("loading: " + title);
        }

        public void Hide()
        {
            if (_shown)
            {
                _shown = false;
                UserDialogs.Show("loading hidden: " + _title);
            }
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
