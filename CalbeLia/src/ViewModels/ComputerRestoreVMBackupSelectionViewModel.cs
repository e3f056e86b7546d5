/*
 * Builds a popup that lists the backup images of one computer and hands the chosen image on to the
 * VM restore popup. InitializeAsync unpacks a ComputerRestoreVMBackupSelectionModel and wraps each
 * image in a SelectableDecorator. It preselects the first image, and the selection setter keeps
 * every wrapper's IsSelected flag in step. OkActionCommand closes this popup and opens
 * ComputerRestoreVMViewModel with the computer and the unwrapped image.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Models;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class ComputerRestoreVMBackupSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Initialised up front so the selection setter's loop has a collection before
        /// InitializeAsync runs.
        /// </summary>
        private ObservableCollection<SelectableDecorator<BackupImageModel>> backupImages = new ObservableCollection<SelectableDecorator<BackupImageModel>>();
        public ComputerRestoreVMBackupSelectionViewModel()
        {

        }

        SelectableDecorator<BackupImageModel> selectedComputerBackupImageModel;

        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData is ComputerRestoreVMBackupSelectionModel backupSelectionData)
            {
                Computer = backupSelectionData.Computer;
                BackupImages = backupSelectionData
                    .BackupImages
                    .Select(b => new SelectableDecorator<BackupImageModel>(b))
                    .ToObservableCollection();
                // With no images, the selection stays null, and OK then just closes the popup.
                if (BackupImages.Any())
                {
                    SelectedComputerBackupImageModel = BackupImages.First();
                }
            }

            return base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// Kept only so it can be passed on to the restore popup.
        /// </summary>
        private ComputerModel Computer { get; set; }
        public ObservableCollection<SelectableDecorator<BackupImageModel>> BackupImages
        {
            get => backupImages;
            set
            {
                backupImages = value;
                OnPropertyChanged(nameof(BackupImages));
            }
        }
        public SelectableDecorator<BackupImageModel> SelectedComputerBackupImageModel
        {
            get => selectedComputerBackupImageModel;
            set
            {
                selectedComputerBackupImageModel = value;

                foreach (var image in BackupImages)
                {
                    // Only the item equal to the chosen one is flagged; setting null clears every
                    // flag.
                    image.IsSelected = image == SelectedComputerBackupImageModel;
                }
            }
        }

        public ICommand BackupImageSelectedCommand => new Command<SelectableDecorator<BackupImageModel>>(image =>
        {
            SelectedComputerBackupImageModel = image;
        });

        public ICommand OkActionCommand => new AsyncCommand(async () =>
        {
            if (SelectedComputerBackupImageModel != null)
            {
                await NavigationService.NavigateClosePopupAsync();
                // Opened only after this popup has been closed; the restore popup gets the
                // computer and the unwrapped BackupImageModel.
                await NavigationService.NavigateToPopupAsync<ComputerRestoreVMViewModel>(new ComputerRestoreVMModel
                {
                    Computer = Computer,
                    BackupImage = SelectedComputerBackupImageModel.Item
                });
            }
            else
            {
                // With nothing selected, OK behaves like Cancel.
                await NavigationService.NavigateClosePopupAsync();
            }
        });

        public ICommand CancelActionCommand => new AsyncCommand(() => NavigationService.NavigateClosePopupAsync());
    }
}
