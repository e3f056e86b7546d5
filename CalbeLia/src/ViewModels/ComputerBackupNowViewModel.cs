/*
 * Presents a popup for choosing a protection level for an immediate backup and hands the choice
 * back to the screen that opened it. On a phone the opener is a ComputerDetailsViewModel, and on a
 * tablet it is a ComputerListTabletViewModel; either one arrives as navigationData.
 * InitializeAsync wraps that parent's backup-now levels as selectable items, and the
 * SelectedProtectionLevel setter keeps exactly the chosen item flagged. OkActionCommand writes the
 * chosen level back into the parent and closes the popup. It then asks the parent either to open
 * file protection or to run the backup, depending on the level.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using CalbeLia.ViewModels.Base;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.UI;
using ByteSizeLib;
using Humanizer;

namespace CalbeLia.ViewModels
{
    public class ComputerBackupNowViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly IDialogService dialogService;
        /// <summary>
        /// Set only when the device idiom is Phone; on a tablet it stays null, and the phone
        /// branches are the only ones that read it.
        /// </summary>
        ComputerDetailsViewModel ComputerDetailsViewModel;
        /// <summary>
        /// The tablet counterpart of the phone parent field: it is set only when the idiom is
        /// Tablet and is read only by the tablet branches.
        /// </summary>
        ComputerListTabletViewModel computerListTabletViewModel;
        private ObservableCollection<SelectableDecorator<ProtectionLevelModel>> protectionLevels;
        string validationMessage;
        private SelectableDecorator<ProtectionLevelModel> selectedProtectionLevel;

        public ComputerBackupNowViewModel(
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
                OnPropertyChanged("ProtectionLevels");
            }
        }

        public string ValidationMessage
        {
            get { return validationMessage; }
            set
            {
                validationMessage = value;
                OnPropertyChanged("ValidationMessage");
                // HasValidationMessage is derived from this field, so the view is told that it
                // changed too.
                OnPropertyChanged("HasValidationMessage");
            }
        }

        public bool HasValidationMessage => !validationMessage.IsTrimmedNullOrEmpty();

        public override async Task InitializeAsync(object navigationData)
        {
            // Assigned before anything else so that the SelectedProtectionLevel setter, which
            // loops over this collection, always has a collection to loop over, even when the
            // parent has no backup-now levels.
            ProtectionLevels = new ObservableCollection<SelectableDecorator<ProtectionLevelModel>>();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (navigationData is ComputerDetailsViewModel computerDetailsViewModel)
                {
                    ComputerDetailsViewModel = computerDetailsViewModel;
                    // Clears any level left on the parent by an earlier popup, so the parent holds
                    // nothing until OK is pressed.
                    ComputerDetailsViewModel.SelectedProtectionLevel = null;

                    if (ComputerDetailsViewModel.ComputerDetailModel.Protection.ProtectionLevelsForBackupNow != null)
                    {
                        ProtectionLevels = ComputerDetailsViewModel.ComputerDetailModel.Protection.ProtectionLevelsForBackupNow.Select(p => new SelectableDecorator<ProtectionLevelModel>(p)).ToObservableCollection();
                        // A lone option is preselected: with one level, OK can be pressed straight
                        // away; with two or more, nothing is selected, and OK reports "Please
                        // select an option." until the user taps a level.
                        SelectedProtectionLevel = ProtectionLevels.Count == 1 ? ProtectionLevels.First() : null;
                    }
                }
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (navigationData is ComputerListTabletViewModel computersListTablet)
                {
                    computerListTabletViewModel = computersListTablet;
                    computerListTabletViewModel.SelectedProtectionLevel = null;

                    if (computerListTabletViewModel.ComputerDetailModel.Protection.ProtectionLevelsForBackupNow != null)
                    {
                        ProtectionLevels = computerListTabletViewModel.ComputerDetailModel.Protection.ProtectionLevelsForBackupNow.Select(p => new SelectableDecorator<ProtectionLevelModel>(p)).ToObservableCollection();
                        SelectedProtectionLevel = ProtectionLevels.Count == 1 ? ProtectionLevels.First() : null;
                    }
                }

            }

            await base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// The setter stores the choice and updates every item's IsSelected flag. Comparing by
        /// reference leaves only the chosen wrapper true, and assigning null clears them all.
        /// </summary>
        SelectableDecorator<ProtectionLevelModel> SelectedProtectionLevel
        {
            get { return selectedProtectionLevel; }
            set
            {
                selectedProtectionLevel = value;
                foreach (var level in ProtectionLevels)
                {
                    level.IsSelected = level == selectedProtectionLevel;
                }
            }
        }

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command, which forwards the
        /// tapped item to SelectedProtectionLevel.
        /// </summary>
        public ICommand LevelSelectedCommand => new Command<SelectableDecorator<ProtectionLevelModel>>(level =>
        {
            SelectedProtectionLevel = level;
        });

        public ICommand OkActionCommand => new AsyncCommand(async () =>
        {
            // Clears the previous message first, so it disappears once a valid selection is
            // confirmed.
            ValidationMessage = "";

            if (SelectedProtectionLevel != null)
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // The parent must hold the level before it continues, because its BackupNow
                    // and file-protect paths read SelectedProtectionLevel.
                    ComputerDetailsViewModel.SelectedProtectionLevel = SelectedProtectionLevel.Item;

                    // The popup is closed before the parent carries on, so the next popup or the
                    // backup call runs after this one is gone.
                    await this.NavigationService.NavigateClosePopupAsync(true);

                    // File-protect levels open another popup on the parent to gather paths; other
                    // levels start the backup directly.
                    if (ComputerDetailsViewModel.SelectedProtectionLevel.SupportsFileProtect)
                    {
                        await ComputerDetailsViewModel.GoToFileProtect();
                    }
                    else
                    {
                        await this.ComputerDetailsViewModel.BackupNow();
                    }
                }
                // Mirrors the phone branch, with the tablet list view model as the parent.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    computerListTabletViewModel.SelectedProtectionLevel = SelectedProtectionLevel.Item;

                    await this.NavigationService.NavigateClosePopupAsync(true);

                    if (computerListTabletViewModel.SelectedProtectionLevel.SupportsFileProtect)
                    {
                        await computerListTabletViewModel.GoToFileProtect();
                    }
                    else
                    {
                        await computerListTabletViewModel.BackupNow();
                    }
                }
            }
            else
            {
                ValidationMessage = "Please select an option.";
            }
        });

        public ICommand CancelActionCommand => new AsyncCommand(async () =>
        {

            // Closes without touching the parent, whose SelectedProtectionLevel was cleared during
            // initialization.
            await this.NavigationService.NavigateClosePopupAsync(true);

        });
    }
}
