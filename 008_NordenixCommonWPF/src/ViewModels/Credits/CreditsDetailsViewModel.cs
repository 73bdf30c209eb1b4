/*
 * Loads the user's credit details from a REST endpoint when the view runs OnLoadedCommand, and
 * exposes them as an observable collection next to the available-credit figure fixed at
 * construction. The request goes to the base URL in the APIBaseUrl app setting and carries the
 * license service's function key as a header. It adds a userId parameter only when a license id is
 * present. A null response, a non-OK status, or a body that yields no list each show an error box
 * and clear IsLoading. A successful parse replaces CreditsDetails with a new collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Net;
using System.Windows.Input;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.CreditsDetails;
using Newtonsoft.Json;
using Prism.Mvvm;
using RestSharp;


namespace Nordenix.Common.WPF.ViewModels.Credits
{
    public class CreditsDetailsViewModel : BindableBase
    {

        private readonly ILicenseService _licenseService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IAppService _appService;
        /// <summary>
        /// Backing field for IsLoading; writing it directly skips the change notification.
        /// </summary>
        public bool _isLoading;
        private ObservableCollection<CreditsDetailsModel> _creditsDetails;


        /// <summary>
        /// Getter-only, so the constructor sets its value once.
        /// </summary>
        public double AvailableCredits { get; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
        public ObservableCollection<CreditsDetailsModel> CreditsDetails
        {
            get => _creditsDetails;
            set
            {
                _creditsDetails = value;
                RaisePropertyChanged(nameof(CreditsDetails));
            }
        }

        public ICommand OnLoadedCommand { get; }

        public CreditsDetailsViewModel(ILicenseService licenseService, IMessageBoxService messageBoxService, IAppService appService, double availableCredits)
        {
            _licenseService = licenseService;
            _messageBoxService = messageBoxService;
            _appService = appService;
            AvailableCredits = availableCredits;
            RaisePropertyChanged(nameof(AvailableCredits));
            // The view binds this command to its load event to start the request.
            OnLoadedCommand = new RelayCommand(_onLoadedCommandHandler);

        }

        private void _onLoadedCommandHandler()
        {
            // The async void call returns at its first await, so the command finishes before any
            // data arrives.
            _getCreditsDetailsAsync();
        }

        /// <summary>
        /// async void, so exceptions from the request are not caught and
        /// IsLoading stays true.
        /// </summary>
        private async void _getCreditsDetailsAsync()
        {
            // Set before the request starts so the view can show a loading state for the whole
            // call.
            IsLoading = true;
            var client = new RestClient(ConfigurationManager.AppSettings["APIBaseUrl"]);
            var request = new RestRequest("creditsdetails/getall", Method.Get)
            .AddHeader("x-functions-key", _licenseService.FunctionAccessKey)
            .AddHeader("Accept", "application/json");

            // Without a license id, no userId parameter is sent.
            if (!string.IsNullOrEmpty(_licenseService.CommonLicenseUid))
            {
                request.AddParameter("userId", _licenseService.CommonLicenseUid);

            }

            // The await captures the current context, so the property updates below resume on the
            // UI thread when the call starts there.
            var response = await client.ExecuteAsync(request);

            if (response == null)
            {
                _messageBoxService.ShowError("Unexpected error response is null", "Unexpected Error");
                IsLoading = false;
                return;
            }
            // Any status other than 200, including other 2xx codes, takes this error path.
            if (response?.StatusCode != HttpStatusCode.OK)
            {
                _messageBoxService.ShowError($"Unexpected error status code: {response.StatusCode}", "Unexpected Error");
                IsLoading = false;
                return;
            }
            List<CreditsDetailsDto> remoteResult;
            try
            {
                // Only JsonException is caught. A body that parses to JSON null also yields null
                // and ends in the same error below.
                remoteResult = JsonConvert.DeserializeObject<List<CreditsDetailsDto>>(response.Content);
            }
            catch (JsonException)
            {
                remoteResult = null;
            }
            if (remoteResult == null)
            {
                _messageBoxService.ShowError("Response is null", "Unexpected Error");
                IsLoading = false;
                return;
            }

            var creditsDetails = CreditsDetailsModel.MapDtoListToModelList(remoteResult);
            // Assigning a new collection through the setter raises the CreditsDetails change, so
            // bindings pick up the whole list.
            CreditsDetails = new ObservableCollection<CreditsDetailsModel>(creditsDetails);
            IsLoading = false;
            
        }
    }
}
