/*
 * Shows the protection level applied to one computer and lets the user remove it. InitializeAsync
 * takes a ComputerProtectedDetailModel as navigation data. It adds a "Remove Protection" toolbar
 * item only when the protection's entity type is Machine. RemoveProtection checks that again, asks
 * for confirmation and calls the unprotect service. It navigates back on success and shows the
 * service's message either way.
 */
using Acr.UserDialogs;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.UI;
using CalbeLia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace CalbeLia.ViewModels;

public class ComputerProtectedLevelViewModel : ViewModelBase
{
    ComputerProtectedDetailModel computerProtectedDetail;
    private readonly IComputerService computerService;
    private readonly IDialogService dialogService;
    List<ToolbarItem> toolbarItems;

    public ICommand RemoveProtectionCommand => new AsyncCommand(RemoveProtection);

    public ComputerProtectedDetailModel ComputerProtectedDetail
    {
        get
        {
            // Creates an empty model when none is set, so bindings and computed properties never
            // see null. This also covers navigation data of another type, which the `as` cast
            // turns into null.
            if(computerProtectedDetail == null)
            {
                computerProtectedDetail = new ComputerProtectedDetailModel();
            }

            return computerProtectedDetail;
        }
        set
        {
            computerProtectedDetail = value;
            OnPropertyChanged(nameof(ComputerProtectedDetail));
            OnPropertyChanged(nameof(ShowRemoveButton));
            OnPropertyChanged(nameof(ShowProtectionLevelThresholdWarning));
        }
    }

    public List<ToolbarItem> ToolbarItems
    {
        get
        {
            return toolbarItems;
        }
        set
        {
            toolbarItems = value;
            OnPropertyChanged(nameof(ToolbarItems));
        }
    }

    public bool ShowRemoveButton
    {
        get
        {
            if (ComputerProtectedDetail.ProtectedLevel?.EntityType != null)
            {
                // EntityType is a string matched against the ProtectableEntityType names; only
                // Machine enables removal.
                return (ProtectableEntityType)Enum.Parse(typeof(ProtectableEntityType), ComputerProtectedDetail.ProtectedLevel?.EntityType) == ProtectableEntityType.Machine;
            }
            return false;
        }
    }

    public bool ShowProtectionLevelThresholdWarning
    {
        get
        {
            if(ComputerProtectedDetail.ProtectedLevel?.Policies != null)
            {
                // Shows the warning when any policy reports IsWithinThreshold as false; with no
                // policies it stays hidden.
                return ComputerProtectedDetail.ProtectedLevel?.Policies.Any(p => p.IsWithinThreshold == false) == true;
            }
            return false;
        }
    }

    public ComputerProtectedLevelViewModel(IComputerService computerService, IDialogService dialogService)
    {
        this.computerService = computerService;
        this.dialogService = dialogService;
    }

    public override async Task InitializeAsync(object navigationData)
    {
        await RunWithBusy(() => 
        {
            // Setting the detail raises changes for ShowRemoveButton, which the next lines read to
            // build the toolbar.
            ComputerProtectedDetail = navigationData as ComputerProtectedDetailModel;

            var items = new List<ToolbarItem>();
            if (ShowRemoveButton)
            {
                items.Add(new ToolbarItem
                {
                    Text = "Remove Protection",
                    Command = RemoveProtectionCommand,
                    Order = ToolbarItemOrder.Secondary
                });
            }
            ToolbarItems = items;
            return Task.CompletedTask;
        });

        await base.InitializeAsync(navigationData);
    }

    async Task RemoveProtection()
    {
        // Guards the command when protection comes from another entity type, and names that type
        // in the message.
        if(!ShowRemoveButton)
        {
            dialogService.ShowToast($"Cannot unprotect when protected by {ComputerProtectedDetail.ProtectedLevel?.EntityTypeForDisplay}");
            return;
        }

        if (await dialogService.ShowConfirmAsync($"{ComputerProtectedDetail.ProtectedLevel.Name}\n{ComputerProtectedDetail.ProtectedLevel.Description}", "Remove Protection?", "OK", "Cancel"))
        {
            await RunWithBusy(async () =>
            {
                // Unprotects the computer's Id from this specific protection level's Id.
                var result = await computerService.UnprotectAsync(ComputerProtectedDetail.Computer.Id, ComputerProtectedDetail.ProtectedLevel.Id);

                if (result.IsSuccess)
                {
                    await NavigationService.NavigateBackAsync();
                }

                // The message is shown on success and on failure; on success it appears after
                // navigating back.
                dialogService.ShowToast(result.Message);
            });
        }
    }
}
