using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.UI;
using CalbeLia.ViewModels.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    /// <summary>
    /// Popup view model that edits the file-protect path list for the protection level chosen on
    /// the computer details screen, then hands the text back to that screen.
    /// </summary>
    public class ComputerFileProtectViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly IDialogService dialogService;
        ProtectionLevelModel protectionLevel = new ProtectionLevelModel();
        public ProtectionLevelModel ProtectionLevel
        {
            get { return protectionLevel; }
            set
            {
                protectionLevel = value;
                OnPropertyChanged(nameof(ProtectionLevel));
            }
        }

        string validationMessage;
        public string ValidationMessage
        {
            get { return validationMessage; }
            set
            {
                validationMessage = value;
                OnPropertyChanged(nameof(ValidationMessage));
                OnPropertyChanged(nameof(HasValidationMessage));
            }
        }
        /// <summary>
        /// Drives visibility of the message; ValidationMessage raises this property's change too.
        /// </summary>
        public bool HasValidationMessage => !validationMessage.IsTrimmedNullOrEmpty();


        private string pathsListText = "";
        public string PathsListText
        {
            get { return pathsListText; }
            set
            {
                pathsListText = value;
                OnPropertyChanged(nameof(PathsListText));
            }
        }

        ComputerDetailsViewModel ComputerDetailsViewModel;

        public ComputerFileProtectViewModel(
            IComputerService computerService,
            IDialogService dialogService
            )
        {
            this.computerService = computerService;
            this.dialogService = dialogService;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            if (navigationData is ComputerDetailsViewModel cdvm)
            {
                ComputerDetailsViewModel = cdvm;
                ProtectionLevel = ComputerDetailsViewModel.SelectedProtectionLevel;

                // Any missing link (no Protection, no level with the selected Id, no file-protect
                // policy) yields an empty string, so the popup opens blank rather than failing.
                PathsListText = ComputerDetailsViewModel.ComputerDetailModel.Protection?.ProtectedLevels.FirstOrDefault(pl => pl.Id == ProtectionLevel.Id)
                    ?.Policies.FirstOrDefault(p => p.IsFileProtect)
                    ?.PathListText
                    ?? string.Empty;
            }

            await base.InitializeAsync(navigationData);
        }


        public ICommand OkActionCommand => new AsyncCommand(async (arg) =>
        {
            // Whitespace-only text counts as empty; the popup stays open and shows the message
            // instead of applying.
            if (PathsListText.IsTrimmedNullOrEmpty())
            {
                ValidationMessage = "Please enter file path(s)";
                return;
            }

            // The popup is closed before protection is applied, so a failure in FileProtect
            // surfaces after the popup is gone.
            await NavigationService.NavigateClosePopupAsync(true);
            // ComputerDetailsViewModel is only set when InitializeAsync received one; otherwise
            // this call has no target.
            await ComputerDetailsViewModel.FileProtect(PathsListText);
        });

        public ICommand CancelActionCommand => new AsyncCommand<ProtectionLevelModel>(async (arg) =>
        {
            await NavigationService.NavigateClosePopupAsync(true);
        });
    }
}
