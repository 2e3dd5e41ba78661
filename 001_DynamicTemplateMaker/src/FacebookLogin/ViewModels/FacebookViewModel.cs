/*
 * Holds a FacebookProfile for binding and raises PropertyChanged on every assignment, using the
 * caller's member name as the property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FacebookLogin.Models;
using FacebookLogin.Services;

namespace FacebookLogin.ViewModels
{
    public class FacebookViewModel : INotifyPropertyChanged
    {
        private FacebookProfile _facebookProfile;

        public FacebookProfile FacebookProfile
        {
            get { return _facebookProfile; }
            set
            {
                _facebookProfile = value;
                OnPropertyChanged();
            }
        }

        public async Task SetFacebookUserProfileAsync(string accessToken)
        {
            // The service call completes before the assignment. If it throws, the exception
            // reaches the caller and the current profile stays unchanged.
            FacebookProfile = await new FacebookServices().GetFacebookProfileAsync(accessToken);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberNameAttribute] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
