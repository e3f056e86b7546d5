/*
 * Pops up an editor for the file-protect paths of one protection level. InitializeAsync accepts
 * either of two caller view models and copies the selected level, the computer details and a
 * callback from it. It then pre-fills the text from that level's file-protect policy. OK rejects
 * blank text, closes the popup and passes the text to the callback; Cancel only closes.
 */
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
    /// the computer details screen or the tablet list's detail pane, then hands the text back.
    /// </summary>
    public class ComputerFileProtectViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Starts as a fresh model, which is kept when InitializeAsync receives neither caller
        /// type.
        /// </summary>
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
            // Also raises a change notice for HasValidationMessage, so bindings to the derived
            // flag refresh together with the message.
            set
            {
                validationMessage = value;
                OnPropertyChanged(nameof(ValidationMessage));
                OnPropertyChanged(nameof(HasValidationMessage));
            }
        }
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

        /// <summary>
        /// Set in InitializeAsync from the caller; the OK command passes the edited text to it.
        /// </summary>
        Func<string, Task> fileProtect;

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
            ComputerDetailModel computerDetailModel = null;
            // The tuple assignment copies the same three members from whichever caller type
            // matched.
            if (navigationData is ComputerDetailsViewModel cdvm)
            {
                (ProtectionLevel, computerDetailModel, fileProtect) = (cdvm.SelectedProtectionLevel, cdvm.ComputerDetailModel, cdvm.FileProtect);
            }
            else if (navigationData is ComputerListTabletViewModel cltvm)
            {
                (ProtectionLevel, computerDetailModel, fileProtect) = (cltvm.SelectedProtectionLevel, cltvm.ComputerDetailModel, cltvm.FileProtect);
            }

            if (computerDetailModel != null)
            {
                // Any missing link in the chain yields an empty string: no Protection, no level
                // whose Id matches the selected one, or no policy with IsFileProtect. For example,
                // if level 3 has only non-file policies, the box opens empty.
                PathsListText = computerDetailModel.Protection?.ProtectedLevels.FirstOrDefault(pl => pl.Id == ProtectionLevel.Id)
                    ?.Policies.FirstOrDefault(p => p.IsFileProtect)
                    ?.PathListText
                    ?? string.Empty;
            }

            await base.InitializeAsync(navigationData);
        }


        /// <summary>
        /// Each read of this property builds a new command.
        /// </summary>
        public ICommand OkActionCommand => new AsyncCommand(async (arg) =>
        {
            // Blank input sets the message and returns, leaving the popup open for correction.
            if (PathsListText.IsTrimmedNullOrEmpty())
            {
                ValidationMessage = "Please enter file path(s)";
                return;
            }

            // The popup is closed before the callback is awaited, so the callback runs after
            // dismissal.
            await NavigationService.NavigateClosePopupAsync(true);
            await fileProtect(PathsListText);
        });

        /// <summary>
        /// Closes without calling fileProtect, so any edits are dropped; arg is not used.
        /// </summary>
        public ICommand CancelActionCommand => new AsyncCommand<ProtectionLevelModel>(async (arg) =>
        {
            await NavigationService.NavigateClosePopupAsync(true);
        });
    }
}
