/*
 * Confirms and runs a virtual machine restore from one backup image. InitializeAsync takes the
 * image and the computer from a ComputerRestoreVMModel. The image's PolicyTypeId decides which
 * computer service call runs: 40 uses the vCloud or VMware restore with the PowerOn and
 * StripNetworking options, and 41 uses the Hyper-V restore without them. The popup closes only
 * when the restore succeeds, and the result message is shown as a toast either way.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.UI;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class ComputerRestoreVMViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly IDialogService dialogService;
        private ComputerModel computer;
        private BackupImageModel backupImage;
        private bool powerOn;
        private bool stripNetworking;

        public ComputerRestoreVMViewModel(
            IComputerService computerService,
            IDialogService dialogService)
        {
            this.computerService = computerService;
            this.dialogService = dialogService;
        }


        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData is ComputerRestoreVMModel restoreVMData)
            {
                BackupImage = restoreVMData.BackupImage;
                // The computer supplies the Id and the IsInVCloud flag that OkActionCommand uses.
                computer = restoreVMData.Computer;
            }

            return base.InitializeAsync(navigationData);
        }
        public BackupImageModel BackupImage
        {
            get => backupImage;
            set
            {
                backupImage = value;
                OnPropertyChanged(nameof(BackupImage));
                // SupportsRestoreVMOptions is derived from BackupImage, so its binding is
                // refreshed too.
                OnPropertyChanged(nameof(SupportsRestoreVMOptions));
            }
        }
        public bool PowerOn
        {
            get => powerOn;
            set
            {
                powerOn = value;
                OnPropertyChanged(nameof(PowerOn));
            }
        }
        public bool StripNetworking
        {
            get => stripNetworking;
            set
            {
                stripNetworking = value;
                OnPropertyChanged(nameof(StripNetworking));
            }
        }

        /// <summary>
        /// True only for policy type 40; a null image gives null == 40, which is false, so the
        /// option switches are hidden.
        /// </summary>
        public bool SupportsRestoreVMOptions => BackupImage?.PolicyTypeId == 40;

        public ICommand OkActionCommand => new AsyncCommand<BackupImageModel>(async arg =>
        {
            // Nothing runs unless the user confirms this dialog.
            var okToRestore = await dialogService.ShowConfirmAsync("Are you sure you want to restore this VM?", "Restore VM?", "OK", "Cancel");
            if (okToRestore)
            {
                await RunWithBusy(async () =>
                {
                    ActionResultModel result;

                    // For example, an image with PolicyTypeId 41 goes to the Hyper-V restore, and
                    // any PowerOn or StripNetworking values are ignored.
                    switch (BackupImage.PolicyTypeId)
                    {
                        case 40: // VMware
                            if (computer.IsInVCloud)
                                result = await computerService.RestoreVmVCloudAsync(computer.Id, BackupImage.Id, PowerOn, StripNetworking);
                            else
                                result = await computerService.RestoreVmVMwareAsync(computer.Id, BackupImage.Id, PowerOn, StripNetworking);
                            break;
                        case 41: // Hyper-V
                            result = await computerService.RestoreVmHyperVAsync(computer.Id, BackupImage.Id);
                            break;
                        default:
                            // Other policy types leave the lambda here, with no service call, no
                            // toast and the popup still open.
                            return;
                    }

                    // On failure the popup stays open so the user can try again, and the toast
                    // below still shows the message with a duration argument of 5000.
                    if (result.IsSuccess)
                    {
                        await NavigationService.NavigateClosePopupAsync();
                    }

                    dialogService.ShowToast(result.Message, 5000);
                });
            }
        });

        public ICommand CancelActionCommand => new AsyncCommand<BackupImageModel>(async arg =>
        {
            await NavigationService.NavigateClosePopupAsync();
        });
    }
}
