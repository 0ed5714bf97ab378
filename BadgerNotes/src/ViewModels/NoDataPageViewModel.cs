using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// Shown when the user has no visible care record: the route's message (no records at all), or
    /// none when every record is hidden.
    /// </summary>
    public class NoDataPageViewModel : AppBaseViewModel
    {
        private string _text = string.Empty;

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public NoDataPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            Text = parameters.GetValue<string>(NavigationParams.NoDataMessage) ?? string.Empty;

            await base.OnNavigatedToNewAsync(parameters);
        }
    }
}
