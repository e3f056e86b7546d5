/*
 * Drives the detail screen for one computer: it loads the computer's details by Id, tracks which
 * of three tabs (Summary, Backups, Details) is showing, and builds toolbar actions from the data
 * it loaded. Protect, backup-now and file-protect popups receive this instance as their navigation
 * data. They set the public SelectedProtectionLevel and then call Protect, BackupNow,
 * GoToFileProtect or FileProtect back on it, so a level must be written before those methods run.
 * GoToProtect and GoToBackup clear the level before opening their popups. Restore and
 * protected-level views receive models that are built from the loaded ComputerDetailModel.
 */
using Humanizer;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.Login;
using CalbeLia.Services.UI;
using CalbeLia.ViewModels.Base;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class ComputerDetailsViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly IDialogService dialogService;
        private readonly ILoginService loginService;
        bool isUserMsp;
        /// <summary>
        /// Written by the popups before they call back into the action methods, and cleared
        /// whenever a protect or backup popup is opened.
        /// </summary>
        public ProtectionLevelModel SelectedProtectionLevel { get; set; }
        private ComputerDetailModel computerDetailModel;
        private List<ToolbarItem> toolbarItems;
        public ComputerDetailsViewModel(
            IComputerService computerService,
            IDialogService dialogService,
            ILoginService loginService)
        {
            this.computerService = computerService;
            this.loginService = loginService;
            this.dialogService = dialogService;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Starts on the Summary tab before the load finishes, so the tab and button flags are
            // consistent from the start.
            SetSummary();
            var user = await loginService.GetLoggedInUserAsync();
            IsUserMsp = user.IsMsp;
            // Details are fetched by the Id of the ComputerModel passed in when navigating here.
            await LoadDetails((navigationData as ComputerModel).Id);

            await base.InitializeAsync(navigationData);
        }

        public bool IsUserMsp
        {
            get { return isUserMsp; }
            set
            {
                isUserMsp = value;
                OnPropertyChanged(nameof(IsUserMsp));
                OnPropertyChanged(nameof(IsUserTenant));
            }
        }

        public bool IsUserTenant => !IsUserMsp;

        public ComputerDetailModel ComputerDetailModel
        {
            get => computerDetailModel;

            set
            {
                computerDetailModel = value;
                // Both action-button flags depend on the model, so they are raised here as well as
                // from the tab setters.
                OnPropertyChanged(nameof(ComputerDetailModel));
                OnPropertyChanged(nameof(ShowProtectActionButton));
                OnPropertyChanged(nameof(ShowBackupActionButton));
            }
        }

        /// <summary>
        /// The protect button appears only on the Summary tab, and only when protect levels exist.
        /// Comparing with true turns a null model into false instead of a null result.
        /// </summary>
        public bool ShowProtectActionButton => Summary && ComputerDetailModel?.Protection.ProtectionLevelsForProtect.Any() == true;
        /// <summary>
        /// Shown only on the Backups tab, and only when backup-now levels exist. The null handling
        /// is the same as for the protect button.
        /// </summary>
        public bool ShowBackupActionButton => Backups && ComputerDetailModel?.Protection.ProtectionLevelsForBackupNow.Any() == true;

        public List<ToolbarItem> ToolbarItems
        {
            get => toolbarItems;

            set
            {
                toolbarItems = value;
                OnPropertyChanged(nameof(ToolbarItems));
            }
        }

        public ICommand RefreshCommand => new Command(async () => await RefreshDetails());
        public ICommand SummaryCommand => new Command(SetSummary);
        public ICommand BackupsCommand => new Command(SetBackups);
        public ICommand DetailsCommand => new Command(SetDetails);
        public ICommand ViewProtectedLevelCommand => new AsyncCommand<ProtectedLevelModel>(ViewProtectedLevel);
        public ICommand GoToProtectCommand => new AsyncCommand(GoToProtect);
        public ICommand GoToBackupCommand => new AsyncCommand(GoToBackup);
        public ICommand GoToRestoreVMFromBackupImagesCommand => new AsyncCommand(GoToRestoreVMFromBackupImages);
        public ICommand GotoRestoreVMCommand => new AsyncCommand<BackupImageModel>(GoToRestoreVM);

        private bool summary;
        private bool backups;
        private bool details;
        /// <summary>
        /// Each tab setter notifies both button flags, because each flag combines a tab with the
        /// model.
        /// </summary>
        public bool Summary
        {
            get { return summary; }
            set
            {
                summary = value;
                OnPropertyChanged("Summary");
                OnPropertyChanged(nameof(ShowProtectActionButton));
                OnPropertyChanged(nameof(ShowBackupActionButton));
            }
        }

        public bool Backups
        {
            get { return backups; }
            set
            {
                backups = value;
                OnPropertyChanged("Backups");
                OnPropertyChanged(nameof(ShowProtectActionButton));
                OnPropertyChanged(nameof(ShowBackupActionButton));
            }
        }
        public bool Details
        {
            get { return details; }
            set
            {
                details = value;
                OnPropertyChanged("Details");
                OnPropertyChanged(nameof(ShowProtectActionButton));
                OnPropertyChanged(nameof(ShowBackupActionButton));
            }
        }

        /// <summary>
        /// The three Set methods keep exactly one tab flag true at a time.
        /// </summary>
        private void SetSummary()
        {
            Summary = true;
            Backups = false;
            Details = false;
        }
        private void SetBackups()
        {
            Summary = false;
            Backups = true;
            Details = false;
        }
        private void SetDetails()
        {
            Summary = false;
            Backups = false;
            Details = true;
        }

        async Task LoadDetails(int machineId)
        {
            // A call made while another busy operation is running returns without loading
            // anything, which also drops refreshes that overlap.
            if (IsBusy) return;

            await RunWithBusy(async () =>
            {
                var details = await computerService.GetComputerDetailAsync(machineId);

                // A null result keeps the model that was already loaded, and the toolbar below is
                // still rebuilt from that model.
                if (details != null)
                {
                    ComputerDetailModel = details;
                }

                // Items are added in a fixed order: Protect, Backup Now, Restore VM, then Refresh,
                // which is always present. For example, a computer with only backup-now levels and
                // no restorable images gets Backup Now and Refresh.
                var toolbarItems = new List<ToolbarItem>();

                if (ComputerDetailModel?.Protection.ProtectionLevelsForProtect.Any() == true)
                {
                    toolbarItems.Add(new ToolbarItem
                    {
                        Text = "Protect",
                        Command = this.GoToProtectCommand,
                        Order = ToolbarItemOrder.Secondary
                    });
                }

                if (ComputerDetailModel?.Protection.ProtectionLevelsForBackupNow.Any() == true)
                {
                    toolbarItems.Add(new ToolbarItem
                    {
                        Text = "Backup Now",
                        Command = this.GoToBackupCommand,
                        Order = ToolbarItemOrder.Secondary
                    });
                }

                if (ComputerDetailModel?.RestorableBackupImages.Any() == true)
                {
                    toolbarItems.Add(new ToolbarItem
                    {
                        Text = "Restore VM",
                        Command = this.GoToRestoreVMFromBackupImagesCommand,
                        Order = ToolbarItemOrder.Secondary
                    });
                }

                toolbarItems.Add(new ToolbarItem
                {
                    Text = "Refresh",
                    Command = this.RefreshCommand,
                    Order = ToolbarItemOrder.Secondary
                });

                // The new list replaces the old one as a whole, so the setter's change
                // notification fires.
                this.ToolbarItems = toolbarItems;

            });
        }

        async Task RefreshDetails()
        {
            // Does nothing until a model with a computer has been loaded, then reloads using that
            // computer's Id.
            if (ComputerDetailModel?.Computer != null)
            {
                await LoadDetails(ComputerDetailModel.Computer.Id);
            }
        }

        Task ViewProtectedLevel(ProtectedLevelModel protectedLevel)
        {
            // Bundles the current computer with the tapped level so the protected-level page gets
            // both.
            var protectedDetailModel = new ComputerProtectedDetailModel { Computer = ComputerDetailModel.Computer, ProtectedLevel = protectedLevel };

            return NavigationService.NavigateToAsync<ComputerProtectedLevelViewModel>(protectedDetailModel);
        }

        async Task GoToProtect()
        {
            // Clears the previous choice so the protect popup starts empty and Protect cannot
            // reuse an older level.
            SelectedProtectionLevel = null;
            await NavigationService.NavigateToPopupAsync<ComputerProtectViewModel>(this, true);
        }

        async Task GoToBackup()
        {
            SelectedProtectionLevel = null;
            // Passes this instance so the backup-now popup can write SelectedProtectionLevel and
            // then call BackupNow or GoToFileProtect.
            await NavigationService.NavigateToPopupAsync<ComputerBackupNowViewModel>(this, true);
        }

        async Task GoToRestoreVMFromBackupImages()
        {
            // The popup receives every restorable image from the loaded model to choose from.
            await NavigationService.NavigateToPopupAsync<ComputerRestoreVMBackupSelectionViewModel>(new ComputerRestoreVMBackupSelectionModel { Computer = ComputerDetailModel.Computer, BackupImages = ComputerDetailModel.RestorableBackupImages }, true);
        }

        async Task GoToRestoreVM(BackupImageModel backupImage)
        {
            // Non-restorable images open no popup; a toast explains why instead.
            if (backupImage.IsRestorable)
            {
                var restoreVMModel = new ComputerRestoreVMModel { BackupImage = backupImage, Computer = ComputerDetailModel.Computer };
                await NavigationService.NavigateToPopupAsync<ComputerRestoreVMViewModel>(restoreVMModel, true);
            }
            else
            {
                dialogService.ShowToast("Restore from this backup type is not supported.", 5000);
            }
        }

        public async Task BackupNow()
        {
            // "!= true" also catches a null model, so the toast appears both when no details are
            // loaded and when there are no backup-now levels.
            if (ComputerDetailModel?.Protection.ProtectionLevelsForBackupNow.Any() != true)
            {
                dialogService.ShowToast("Cannot backup this computer, there are no available backup options", 5000);
                return;
            }

            await RunWithBusy(async () =>
            {
                // This is the level that the backup-now popup wrote just before calling here. The
                // null third argument means that no file paths are sent.
                var protectionLevel = SelectedProtectionLevel;

                var result = await computerService.BackupAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, null);

                dialogService.ShowToast(result.Message, 5000);
            });
        }

        public async Task Protect()
        {
            // The same guard as in BackupNow, applied to the protect levels.
            if (ComputerDetailModel?.Protection.ProtectionLevelsForProtect.Any() != true)
            {
                dialogService.ShowToast("Cannot protect this computer, there are no available protection options", 5000);
                return;
            }

            await RunWithBusy(async () =>
            {
                var protectionLevel = SelectedProtectionLevel;

                var result = await computerService.ProtectAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, null);

                dialogService.ShowToast(result.Message, 5000);
            });
        }

        public async Task GoToFileProtect()
        {
            // Passes this instance so the file-protect popup can call FileProtect with the paths
            // it collects.
            await NavigationService.NavigateToPopupAsync<ComputerFileProtectViewModel>(this, true);
        }

        public async Task FileProtect(string paths)
        {
            await RunWithBusy(async () =>
            {
                var protectionLevel = SelectedProtectionLevel;
                var result = new ActionResultModel();
                // A single file-protect entry point serves both flows: levels marked IsBackupNow
                // go to BackupAsync, and all others go to ProtectAsync, each with the collected
                // paths.
                if (protectionLevel.IsBackupNow)
                {
                    result = await computerService.BackupAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, paths);
                }
                else
                {
                    result = await computerService.ProtectAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, paths);
                }
                
                // The service's message is shown whichever call ran.
                dialogService.ShowToast(result.Message, 5000);
            });
        }
    }
}
