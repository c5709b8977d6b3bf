/*
 * Holds an address string and a description as two bindable properties, whose setters use
 * SetProperty so change notifications are raised only when a value actually changes.
 */
using Prism.Mvvm;

namespace obbeRa.ViewModels
{
    public class ObcIpAddress : BindableBase
    {
        public ObcIpAddress()
        {
        }

        private string _ipAddress;
        public string IpAdress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
    }
}
