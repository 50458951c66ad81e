/*
 * Drives the login page's entries from stored settings, showing a fixed masked value when a
 * password is saved and the app is connected. Focusing either entry resets the view model's
 * NbHiddenTap counter to zero.
 */
namespace DorbeNix.Views {
    using Xamarin.Forms;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AuthenticationPage : global::Xamarin.Forms.ContentPage {
        
        public AuthenticationPage() {
            this.InitializeComponent();
            this.LoginEntry.Focused += LoginEntry_Focused;
            this.PasswordEntry.Focused += PasswordEntry_Focused;
        }

        protected override void OnAppearing()
        {
            // With no stored password the box is emptied; a stored password is never written back,
            // only placeholder text.
            if (string.IsNullOrEmpty(Common.Settings.Password))
            {
                PasswordEntry.Text = "";
            }
            else if (Common.Settings.IsConnected)
            {
                PasswordEntry.Text = "########";
            }
        }

        /// <summary>
        /// Wipes the box on focus, so a masked placeholder is replaced rather than edited.
        /// </summary>
        private void PasswordEntry_Focused(object sender, FocusEventArgs e)
        {
            ((Entry)sender).Text = string.Empty;

            var currentBindingContext = BindingContext as ViewModels.AuthenticationViewModel;
            currentBindingContext.NbHiddenTap = 0;
        }

        private void LoginEntry_Focused(object sender, FocusEventArgs e)
        {
            var currentBindingContext = BindingContext as ViewModels.AuthenticationViewModel;
            currentBindingContext.NbHiddenTap = 0;
        }
    }
}
