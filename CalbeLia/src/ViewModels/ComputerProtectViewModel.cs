/*
 * Builds a popup that lets the user pick one protection level for a computer and then starts
 * protecting it. InitializeAsync takes the calling page's view model from the navigation data: a
 * ComputerDetailsViewModel on phones or a ComputerListTabletViewModel on tablets. It reads that
 * view model's ProtectionLevelsForProtect list and wraps each entry in a SelectableDecorator. The
 * selection setter keeps every wrapper's IsSelected flag in step with the choice. OkActionCommand
 * writes the chosen level back to the caller, closes the popup, and calls the caller's
 * GoToFileProtect or Protect.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.UI;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class ComputerProtectViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Set only on phones; OkActionCommand reads it back to pass on the choice.
        /// </summary>
        private ComputerDetailsViewModel ComputerDetailsViewModel;
        /// <summary>
        /// Set only on tablets; used the same way as the phone view model above.
        /// </summary>
        private ComputerListTabletViewModel computerListTabletViewModel;

        private ObservableCollection<SelectableDecorator<ProtectionLevelModel>> protectionLevels;
        private string validationMessage;
        public ComputerProtectViewModel(
            IComputerService computerService,
            IDialogService dialogService)
        {
            this.computerService = computerService;
            this.dialogService = dialogService;
        }

        public ObservableCollection<SelectableDecorator<ProtectionLevelModel>> ProtectionLevels
        {
            get { return protectionLevels; }
            set
            {
                protectionLevels = value;
                OnPropertyChanged(nameof(ProtectionLevels));
            }
        }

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
        /// False when the message is null, empty or only whitespace, so the cleared message from
        /// OkActionCommand hides the message area.
        /// </summary>
        public bool HasValidationMessage => !ValidationMessage.IsTrimmedNullOrEmpty();

        public override async Task InitializeAsync(object navigationData)
        {
            // Starts from an empty collection so the selection setter's foreach always has
            // something to loop over, even when the navigation data does not match or the level
            // list is null.
            ProtectionLevels = new ObservableCollection<SelectableDecorator<ProtectionLevelModel>>();

            // On any other idiom, neither branch runs, so the list stays empty and OK can only
            // show the validation message.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (navigationData is ComputerDetailsViewModel computerDetailsViewModel)
                {
                    ComputerDetailsViewModel = computerDetailsViewModel;
                    // Clears the caller's previous choice up front, so cancelling the popup leaves
                    // the caller with no level selected.
                    ComputerDetailsViewModel.SelectedProtectionLevel = null;

                    if (ComputerDetailsViewModel.ComputerDetailModel.Protection.ProtectionLevelsForProtect != null)
                    {
                        ProtectionLevels = ComputerDetailsViewModel.ComputerDetailModel.Protection.ProtectionLevelsForProtect.Select(p => new SelectableDecorator<ProtectionLevelModel>(p)).ToObservableCollection();
                        // A single available level is preselected so OK can be pressed at once;
                        // with two or more levels nothing is selected until the user taps one.
                        SelectedProtectionLevel = ProtectionLevels.Count == 1 ? ProtectionLevels.First() : null;
                    }
                }
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (navigationData is ComputerListTabletViewModel vm)
                {
                    computerListTabletViewModel = vm;
                    computerListTabletViewModel.SelectedProtectionLevel = null;

                    if (computerListTabletViewModel.ComputerDetailModel.Protection.ProtectionLevelsForProtect != null)
                    {
                        ProtectionLevels = computerListTabletViewModel.ComputerDetailModel.Protection.ProtectionLevelsForProtect.Select(p => new SelectableDecorator<ProtectionLevelModel>(p)).ToObservableCollection();
                        SelectedProtectionLevel = ProtectionLevels.Count == 1 ? ProtectionLevels.First() : null;
                    }
                }
            }
            await base.InitializeAsync(navigationData);
        }

        SelectableDecorator<ProtectionLevelModel> selectedProtectionLevel;
        /// <summary>
        /// This property is private and raises no change notification; the view sees the choice
        /// only through each item's IsSelected flag.
        /// </summary>
        SelectableDecorator<ProtectionLevelModel> SelectedProtectionLevel
        {
            get => selectedProtectionLevel;
            set
            {
                selectedProtectionLevel = value;

                foreach (var level in ProtectionLevels)
                {
                    // Exactly the item equal to the new value is flagged, and the rest are
                    // cleared; a null value clears them all.
                    level.IsSelected = level == selectedProtectionLevel;
                }
            }
        }

        public ICommand LevelSelectedCommand => new Command<SelectableDecorator<ProtectionLevelModel>>(level =>
        {
            SelectedProtectionLevel = level;
        });

        public ICommand OkActionCommand => new AsyncCommand(async () =>
        {
            // Clearing the message first hides any earlier "Please select" text, since
            // HasValidationMessage is false for an empty string.
            ValidationMessage = "";
            if (SelectedProtectionLevel != null)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // Passes the unwrapped model to the caller, and the SupportsFileProtect check
                    // below reads it back from there.
                    ComputerDetailsViewModel.SelectedProtectionLevel = selectedProtectionLevel.Item;
                    // The popup is closed before the follow-up action, so GoToFileProtect or
                    // Protect runs after it has been dismissed.
                    await NavigationService.NavigateClosePopupAsync();

                    // Levels that support file protection go to the file selection step instead of
                    // starting protection directly.
                    if (ComputerDetailsViewModel.SelectedProtectionLevel.SupportsFileProtect)
                    {
                        await ComputerDetailsViewModel.GoToFileProtect();
                    }
                    else
                    {
                        await ComputerDetailsViewModel.Protect();
                    }
                }

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    computerListTabletViewModel.SelectedProtectionLevel = selectedProtectionLevel.Item;
                    await NavigationService.NavigateClosePopupAsync();

                    if (computerListTabletViewModel.SelectedProtectionLevel.SupportsFileProtect)
                    {
                        await computerListTabletViewModel.GoToFileProtect();
                    }
                    else
                    {
                        await computerListTabletViewModel.Protect();
                    }
                }
            }
            else
            {
                ValidationMessage = "Please select an option.";
            }
        });

        /// <summary>
        /// Closes the popup without writing anything back, so the caller's selected level stays
        /// null as InitializeAsync left it.
        /// </summary>
        public ICommand CancelActionCommand => new AsyncCommand(async () => await NavigationService.NavigateClosePopupAsync());
    }
}
